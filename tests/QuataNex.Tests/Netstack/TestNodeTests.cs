/*
 * Checks the test nodes from the peer. A UDP datagram to the UDP node's port 17, and one to the
 * TCP node's port 18, each get the reply "OK" back from the endpoint they were sent to. A TCP
 * connect to the TCP node's port 17 is accepted from that endpoint.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using QuataNex.LPE.Core;
using QuataNex.Tests.Support;
using Xunit;

namespace QuataNex.Tests.Netstack
{
	public class TestNodeTests
	{
		[Fact]
		public void TestNodesAnswerOnUdp17And18AndAcceptOnTcp17()
		{
			var udpNode = InProcessLibrary.UdpNode.GetAllIPv4Addresses().First();
			var tcpNode = InProcessLibrary.TcpNode.GetAllIPv4Addresses().First();
			using var udp = new UdpClient(new IPEndPoint(Peer.Address, 0));
			udp.Client.ReceiveTimeout = 5000;

			foreach (var to in new[] { new IPEndPoint(udpNode, 17), new IPEndPoint(tcpNode, 18) })
			{
				udp.Send(new byte[] { 1, 2, 3 }, 3, to);
				var from = new IPEndPoint(IPAddress.Any, 0);
				Assert.Equal("OK", Encoding.ASCII.GetString(udp.Receive(ref from)));
				Assert.Equal(to, from);
			}

			using var tcp = new TcpClient(new IPEndPoint(Peer.Address, 0));
			Assert.True(tcp.ConnectAsync(tcpNode, 17).Wait(5000));
			Assert.Equal(new IPEndPoint(tcpNode, 17), tcp.Client.RemoteEndPoint);
		}
	}
}
