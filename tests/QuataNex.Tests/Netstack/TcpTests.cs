/*
 * Tests the TCP test node's stack through ordinary host sockets bound to Peer.Address: its web
 * server on port 80, refusal on a closed port, and connections the device opens itself toward a
 * TcpListener on the peer. Get writes one raw HTTP/1.1 request and returns the whole reply, so it
 * depends on the device closing the connection; WireTests uses it too. Each active-open test stops
 * its listener in a finally block, so a failed assertion does not leave the port listening.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.Protocols.HTTP.WebServices;
using QuataNex.Tests.Support;
using Xunit;

namespace QuataNex.Tests.Netstack
{
	public class TcpTests
	{
		/// <summary>
		/// The first IPv4 address of the TCP test node; reading TcpNode starts the in-process
		/// library on first use.
		/// </summary>
		private static IPAddress NodeAddress => InProcessLibrary.TcpNode.GetAllIPv4Addresses().First();

		/// <summary>Sends the request and reads until the device closes the connection.</summary>
		internal static string Get(IPAddress address, string path, string method = "GET", bool shutDownAfterRequest = false)
		{
			// Binding to Peer.Address with port 0 makes the connection leave from the peer's side
			// on any free port.
			using var tcp = new TcpClient(new IPEndPoint(Peer.Address, 0));
			Assert.True(tcp.ConnectAsync(address, 80).Wait(5000), "connect");
			var stream = tcp.GetStream();
			// A read that gets nothing for 10 s throws an IOException, so a device that never
			// closes fails the test instead of hanging it.
			stream.ReadTimeout = 10000;
			// The request line, one Host header and the blank line that ends the headers.
			var request = Encoding.ASCII.GetBytes($"{method} {path} HTTP/1.1\r\nHost: {address}\r\n\r\n");
			stream.Write(request, 0, request.Length);
			if (shutDownAfterRequest)
				tcp.Client.Shutdown(SocketShutdown.Send);
			using var reader = new StreamReader(stream, Encoding.ASCII);
			// ReadToEnd returns only when the device closes, and it returns the headers and the
			// body as one string.
			return reader.ReadToEnd();
		}

		[Fact]
		public void WebServerCarriesDataBothWaysAndCloses()
		{
			var page = Get(NodeAddress, "/");
			Assert.StartsWith("HTTP/1.1 200 OK\r\n", page);
			Assert.Contains("Content-Type: text/html", page);
			Assert.Contains("</html>", page);

			Assert.StartsWith("HTTP/1.1 404 Not Found\r\n", Get(NodeAddress, "/missing.html"));
			// A method longer than GET still finds the directory: the page is served, not dropped.
			Assert.StartsWith("HTTP/1.1 200 OK\r\n", Get(NodeAddress, "/", "POST"));
			// A client that shuts down its side right after the request still gets the page.
			Assert.StartsWith("HTTP/1.1 200 OK\r\n", Get(NodeAddress, "/", shutDownAfterRequest: true));
		}

		[Fact]
		public void ClientsThatCloseWithoutARequestFreeTheirWebServerSlots()
		{
			// i runs from 0 to MaxThreads inclusive, which makes MaxThreads + 1 connections; each
			// one is closed at the end of its pass without sending a request.
			for (int i = 0; i <= WebServiceWorker.MaxThreads; i++)
			{
				using var tcp = new TcpClient(new IPEndPoint(Peer.Address, 0));
				Assert.True(tcp.ConnectAsync(NodeAddress, 80).Wait(5000), "connect");
			}
			// This request needs a free worker slot after all those closed connections.
			Assert.StartsWith("HTTP/1.1 200 OK\r\n", Get(NodeAddress, "/"));
		}

		[Fact]
		public void ConnectionToAClosedPortIsRefused()
		{
			using var tcp = new TcpClient(new IPEndPoint(Peer.Address, 0));
			// Nothing listens on port 81, so Wait throws an AggregateException whose inner
			// SocketException carries the refusal.
			var e = Assert.Throws<AggregateException>(() => tcp.ConnectAsync(NodeAddress, 81).Wait(5000));
			Assert.Equal(SocketError.ConnectionRefused, ((SocketException)e.InnerException).SocketErrorCode);
		}

		[Fact]
		public void ActiveOpenGoesOutFromTheDevicesAddressAndCarriesDataBothWays()
		{
			var stack = InProcessLibrary.TcpNode.NetworkStacks[0];
			// Port 0 lets the OS choose a port; LocalEndpoint gives the one it chose.
			var listener = new TcpListener(Peer.Address, 0);
			listener.Start();
			try
			{
				// The device opens the connection itself; the accept begins afterwards and picks
				// up the connection already queued.
				var connection = stack.TCPLayer.OpenConnection((IPEndPoint)listener.LocalEndpoint, null);
				var accept = listener.AcceptTcpClientAsync();
				Assert.True(accept.Wait(10000), "no connection from the device");
				using var peer = accept.Result;
				// The peer sees the connection coming from the stack's IPv4 address and the local
				// port the connection chose.
				Assert.Equal(new IPEndPoint(stack.IPv4Address, connection.LocalIPEndpoint.Port), peer.Client.RemoteEndPoint);
				var stream = peer.GetStream();
				stream.ReadTimeout = 5000;

				stream.Write(Encoding.ASCII.GetBytes("ping"));
				// The data arrives asynchronously, so the test polls until all 4 bytes are
				// buffered.
				Assert.True(SpinWait.SpinUntil(() => connection.AvailableDataToRead == 4, 5000));
				Assert.Equal("ping", Encoding.ASCII.GetString(connection.ReadAllAvailable()));

				Assert.True(connection.Send(Encoding.ASCII.GetBytes("pong"), true));
				var buffer = new byte[16];
				Assert.Equal("pong", Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));

				connection.Close();
				// A read of 0 bytes is the end of stream that the device's close produces.
				Assert.Equal(0, stream.Read(buffer, 0, buffer.Length));
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void ActiveOpenAfterThePeerClosedMakesANewConnection()
		{
			var stack = InProcessLibrary.TcpNode.NetworkStacks[0];
			var listener = new TcpListener(Peer.Address, 0);
			listener.Start();
			try
			{
				var first = stack.TCPLayer.OpenConnection((IPEndPoint)listener.LocalEndpoint, null);
				var accept = listener.AcceptTcpClientAsync();
				Assert.True(accept.Wait(10000), "no first connection");
				// The peer closes the first connection; the 200 ms pause gives the device time to
				// handle the close before the second open.
				accept.Result.Close();
				Thread.Sleep(200);

				var second = stack.TCPLayer.OpenConnection((IPEndPoint)listener.LocalEndpoint, null);
				// A new connection object, not the closed one again.
				Assert.NotSame(first, second);
				accept = listener.AcceptTcpClientAsync();
				Assert.True(accept.Wait(5000), "no second connection");
				accept.Result.Dispose();
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void SynDiscardedWhileTheNetworkIsStoppedIsSentAgainAfterStart()
		{
			var stack = InProcessLibrary.TcpNode.NetworkStacks[0];
			var listener = new TcpListener(Peer.Address, 0);
			listener.Start();
			try
			{
				// With the peer's MAC known, the constructor sends the SYN, which App /Stop discards.
				Assert.True(stack.ARPLayer.GetMac(Peer.Address).Wait(5000), "no ARP reply");
				NetworkProcessor.Pause();
				try
				{
					stack.TCPLayer.OpenConnection((IPEndPoint)listener.LocalEndpoint, null);
				}
				finally
				{
					// In finally, so processing runs again even if OpenConnection throws.
					NetworkProcessor.Start();
				}
				var accept = listener.AcceptTcpClientAsync();
				// Only a SYN sent again after Start can reach the listener now.
				Assert.True(accept.Wait(5000), "the SYN was not sent again");
				accept.Result.Dispose();
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
