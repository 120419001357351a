/*
 * Art-Net endpoint for the tests, on the peer side. The constructor binds UDP port 6454 with
 * broadcast enabled and starts a background thread. That thread parses each incoming datagram and
 * puts it on a shared queue, skipping datagrams sent from Peer.Address so the controller's own
 * sends are not collected. Tests call Send, then Receive, ReceiveMany or NoneWithin, which take
 * packets from that queue in arrival order; Clear empties the queue first so only later packets
 * count. The static helpers read node entries from a state object and build a NewArtNetNode
 * command line.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.Tests.Support;

namespace QuataNex.Tests.ArtNet
{
	/// <summary>
	/// A controller on the peer side of the veth: an ordinary UDP socket on port 6454 that sends
	/// Art-Net packets and collects the ones the emulated nodes send back.
	/// </summary>
	internal sealed class ArtNetController : IDisposable
	{
		public const int ArtNetPort = 6454;
		private readonly UdpClient udp;
		private readonly BlockingCollection<(ArtNetPacket packet, IPEndPoint from)> received = new BlockingCollection<(ArtNetPacket, IPEndPoint)>();
		private readonly Thread reader;

		/// <summary>The limited broadcast of the peer's /8 network.</summary>
		public static IPAddress Broadcast
		{
			get
			{
				byte[] b = Peer.Address.GetAddressBytes();
				return new IPAddress(new byte[] { b[0], 255, 255, 255 });
			}
		}

		public ArtNetController()
		{
			udp = new UdpClient(AddressFamily.InterNetwork);
			// ReuseAddress lets this socket bind port 6454 even when another socket on the host
			// already holds it.
			udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			udp.EnableBroadcast = true;
			udp.Client.Bind(new IPEndPoint(IPAddress.Any, ArtNetPort));
			reader = new Thread(Read) { IsBackground = true };
			reader.Start();
		}

		private void Read()
		{
			try
			{
				while (true)
				{
					IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
					// Blocks until a datagram arrives; Dispose closes the socket, which makes this
					// throw and ends the loop through the catch.
					byte[] data = udp.Receive(ref from);
					if (from.Address.Equals(Peer.Address))
						continue;
					// Datagrams the parser does not recognise come back as null and are dropped.
					ArtNetPacket packet = PayloadFactory.ArtNet_Parser(data, out _);
					if (packet != null)
						received.Add((packet, from));
				}
			}
			catch (Exception)
			{
				// Once adding is complete and the queue is empty, TryTake returns false at once,
				// so waits report a timeout without using up their time.
				received.CompleteAdding();
			}
		}

		public void Send(ArtNetPacket packet, IPAddress to)
		{
			byte[] data = packet.ToArray();
			udp.Send(data, data.Length, new IPEndPoint(to, ArtNetPort));
		}

		public void Clear()
		{
			while (received.TryTake(out _)) { }
		}

		/// <summary>Returns the first packet of type T from now on that matches.</summary>
		public T Receive<T>(Func<T, bool> predicate = null, int timeoutMs = 5000) where T : ArtNetPacket
		{
			return ReceiveMany(predicate, 1, timeoutMs)[0];
		}

		public List<T> ReceiveMany<T>(Func<T, bool> predicate, int count, int timeoutMs = 5000) where T : ArtNetPacket
		{
			var result = new List<T>();
			// One deadline covers all count packets, not each packet on its own.
			var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			while (result.Count < count)
			{
				var left = until - DateTime.UtcNow;
				if (left <= TimeSpan.Zero || !received.TryTake(out var item, left))
					throw new TimeoutException($"Received {result.Count} of {count} {typeof(T).Name}");
				// Packets of another type, or that fail the predicate, are still taken off the
				// queue and lost.
				if (item.packet is T p && (predicate == null || predicate(p)))
					result.Add(p);
			}
			return result;
		}

		/// <summary>True when no matching packet arrives within the time.</summary>
		public bool NoneWithin<T>(Func<T, bool> predicate, int timeoutMs) where T : ArtNetPacket
		{
			try
			{
				// Any matching packet makes this return false; a TimeoutException means nothing
				// matched in time.
				Receive(predicate, timeoutMs);
				return false;
			}
			catch (TimeoutException)
			{
				return true;
			}
		}

		public void Dispose()
		{
			udp.Dispose();
		}

		/// <summary>
		/// Returns null when no node has that index.
		/// </summary>
		public static JToken Node(JObject state, int index) => state["nodes"].FirstOrDefault(n => (int)n["index"] == index);

		public static IPAddress NodeIp(JObject state, int index) => IPAddress.Parse((string)Node(state, index)["ipAdd"][0]);

		/// <summary>
		/// extra is pasted unescaped just after the autoConnect value, so further arguments in it
		/// must begin with a comma.
		/// </summary>
		public static string NewNode(string template, bool autoConnect, string extra = "") =>
			"{\"commands\":[{\"command\":\"NewArtNetNode\",\"arguments\":{\"template\":\"" + template + "\",\"autoConnect\":" + (autoConnect ? "true" : "false") + extra + "}}]}";
	}
}
