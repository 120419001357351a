/*
 * Tests the multicast test node's IPv4 stack from the peer: mDNS queries and caching through a
 * DnsSDApplication, IGMPv2 reports, answers to a query and leaves, and delivery of UDP to a
 * listener. DnsSD creates one application on first use, shared by every test in the class, and
 * drives its fast tick from a timer every 10 ms. The IGMP test calls it so that the mDNS group is
 * among the node's groups. Frames are sent and captured through PeerWire, and IGMP messages are
 * built by hand with WireTests.Checksum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Makaretu.Dns;
using PacketDotNet;
using PacketDotNet.Utils;
using QuataNex.Common;
using QuataNex.Common.Ticks;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using QuataNex.Tests.Support;
using Xunit;

namespace QuataNex.Tests.Netstack
{
	public class MulticastTests
	{
		private static readonly IPAddress Mdns = IPAddress.Parse("224.0.0.251");
		private static readonly IPAddress Llrp = IPAddress.Parse("239.255.250.133");
		private static readonly IPAddress Sacn = IPAddress.Parse("239.255.0.1");

		/// <summary>
		/// Set at most once by DnsSD and kept for the rest of the run together with its timer.
		/// </summary>
		private static DnsSDApplication dnsSD;
		private static Timer fastTick;

		/// <summary>
		/// The cast expects the node's first stack to be a VirtualIPv4NetworkStack.
		/// </summary>
		private static VirtualIPv4NetworkStack Stack => (VirtualIPv4NetworkStack)InProcessLibrary.MulticastNode.NetworkStacks[0];

		private static DnsSDApplication DnsSD()
		{
			if (dnsSD == null)
			{
				dnsSD = new DnsSDApplication(InProcessLibrary.MulticastNode, Logging.MainApplicationLog, "mDNS test");
				dnsSD.Start();
				// The owner drives the application's fast tick (RptDevice.Tick does).
				fastTick = new Timer(_ => dnsSD.FastTick(TickManager.Now), null, 0, 10);
			}
			return dnsSD;
		}

		[Fact]
		public void DnsSDSendsQueriesAndCachesPtrSrvAndAAnswers()
		{
			var dns = DnsSD();
			using var peer = new UdpClient();
			peer.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			peer.Client.Bind(new IPEndPoint(IPAddress.Any, 5353));
			peer.JoinMulticastGroup(Mdns, Peer.Address);
			// Multicast sent from this socket goes out through the peer's address, toward the
			// node.
			peer.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, Peer.Address.GetAddressBytes());
			peer.Client.ReceiveTimeout = 5000;

			// The cache starts without this service; the loop below waits for the PTR query the
			// node sends for it.
			Assert.Empty(dns.ResolveMultiplePtr("_rdmnet", "_tcp", "local"));
			Message query;
			IPEndPoint from;
			do
			{
				from = new IPEndPoint(IPAddress.Any, 0);
				query = new Message();
				query.Read(peer.Receive(ref from));
			} while (!from.Address.Equals(Stack.IPv4Address));
			Assert.True(query.IsQuery);
			Assert.Contains(query.Questions, q => q.Name == "_rdmnet._tcp.local" && q.Type == DnsType.PTR);

			var answer = new Message { QR = true, AA = true };
			answer.Answers.Add(new PTRRecord { Name = "_rdmnet._tcp.local", DomainName = "Broker._rdmnet._tcp.local", TTL = TimeSpan.FromMinutes(2) });
			// Class 0x8001 is class IN with the mDNS cache-flush bit set.
			answer.AdditionalRecords.Add(new SRVRecord { Name = "Broker._rdmnet._tcp.local", Target = "broker-host.local", Port = 8888, TTL = TimeSpan.FromMinutes(2), Class = (DnsClass)0x8001 });
			answer.AdditionalRecords.Add(new ARecord { Name = "broker-host.local", Address = Peer.Address, TTL = TimeSpan.FromMinutes(2) });
			var bytes = answer.ToByteArray();
			peer.Send(bytes, bytes.Length, new IPEndPoint(Mdns, 5353));

			IReadOnlyCollection<PTRRecord> ptr = null;
			// The answer's records are cached one after another.
			Assert.True(SpinWait.SpinUntil(() => (ptr = dns.ResolveMultiplePtr("_rdmnet", "_tcp", "local")).Count == 1 && dns.ResolveAAddress("broker-host", "local") != null, 5000), dns.PrintDnsCache());
			// The canonical form is lower case, so the name sent as Broker reads back as broker.
			Assert.Equal("broker._rdmnet._tcp.local", ptr.Single().DomainName.ToCanonical().ToString());
			Assert.Equal(Peer.Address, dns.ResolveAAddress("broker-host", "local"));
			// No resolver call is made for the SRV record, so its port is looked for in the cache
			// dump.
			Assert.Contains("8888", dns.PrintDnsCache());
		}

		[Fact]
		public void IgmpReportsTheGroupsAnswersAGeneralQueryAndLeavesAGroupNoLongerUsed()
		{
			DnsSD();
			// Together with the mDNS group joined by DnsSD, the node now belongs to three groups.
			Stack.SubscribeToMulticastAddress(Llrp);
			Stack.SubscribeToMulticastAddress(Sacn);
			var groups = new[] { Mdns, Llrp, Sacn };
			using var wire = new PeerWire();
			Thread.Sleep(500);
			// Frames captured during the pause are dropped, so the waits below see only what
			// follows.
			wire.Clear();

			// Another host's reports end the node's unsolicited reports, so what follows the query answers it.
			foreach (var group in groups)
				SendIgmp(wire, IgmpMessageType.MembershipReportIGMPv2, group, group);
			// Messages returns an empty set on timeout rather than throwing, so this asserts that
			// no report comes within 2 s.
			Assert.Empty(Messages(wire, IgmpMessageType.MembershipReportIGMPv2, 1, 2000));
			SendIgmp(wire, IgmpMessageType.MembershipQuery, IPAddress.Any, IPAddress.Parse("224.0.0.1"));
			// The reports may arrive in any order within the 12 s default wait; both sides are
			// sorted by their text form.
			Assert.Equal(groups.OrderBy(g => g.ToString()), Messages(wire, IgmpMessageType.MembershipReportIGMPv2, groups.Length));

			// The node answered the query last, so it says when it stops using a group; a reconnect joins the others again.
			Stack.UnsubscribeToMulticastAddress(Sacn);
			// Unsubscribing sends a Leave Group that names 239.255.0.1.
			Assert.Equal(new[] { Sacn }, Messages(wire, IgmpMessageType.LeaveGroup, 1));

			((IConnectable)InProcessLibrary.MulticastNode).Disconnect();
			((IConnectable)InProcessLibrary.MulticastNode).Connect();
			// After the reconnect only the two groups still subscribed are reported.
			Assert.Equal(new[] { Mdns, Llrp }, Messages(wire, IgmpMessageType.MembershipReportIGMPv2, 2));
		}

		private static void SendIgmp(PeerWire wire, IgmpMessageType type, IPAddress group, IPAddress to)
		{
			// An IGMPv2 message is 8 bytes: type, max response time, a 16-bit checksum, then the
			// group address.
			var bytes = new byte[8];
			bytes[0] = (byte)type;
			// Only a query carries a max response time; reports carry 0.
			bytes[1] = (byte)(type == IgmpMessageType.MembershipQuery ? 10 : 0);
			group.GetAddressBytes().CopyTo(bytes, 4);
			// The checksum is taken while bytes 2 and 3 are still zero, then stored high byte
			// first.
			var sum = WireTests.Checksum(bytes);
			bytes[2] = (byte)(sum >> 8);
			bytes[3] = (byte)sum;
			var igmp = new IgmpV2Packet(new ByteArraySegment(bytes));
			// TTL 1 keeps the IGMP packet on the local link, as IGMPv2 requires.
			var ip = new IPv4Packet(Peer.Address, to) { TimeToLive = 1, Protocol = PacketDotNet.ProtocolType.Igmp, PayloadPacket = igmp };
			ip.UpdateIPChecksum();
			var b = to.GetAddressBytes();
			wire.Send(wire.Frame(new PhysicalAddress(new byte[] { 0x01, 0x00, 0x5E, (byte)(b[1] & 0x7F), b[2], b[3] }), EthernetType.IPv4, ip));
		}

		/// <summary>The groups named by the first count IGMP messages of the type that the node sends.</summary>
		private static IEnumerable<IPAddress> Messages(PeerWire wire, IgmpMessageType type, int count, int timeoutMs = 12000)
		{
			// A set, so repeated reports of one group count once toward count.
			var seen = new HashSet<IPAddress>();
			while (seen.Count < count)
			{
				// Only messages whose IP source is the node's address, so the reports the peer
				// sends are skipped.
				var igmp = wire.WaitFor<IgmpV2Packet>(p => p.Type == type && ((IPv4Packet)p.ParentPacket).SourceAddress.Equals(Stack.IPv4Address), timeoutMs);
				// On timeout the groups found so far are returned, which may be fewer than count.
				if (igmp == null)
					break;
				seen.Add(igmp.GroupAddress);
			}
			return seen.OrderBy(g => g.ToString());
		}

		[Fact]
		public void UdpDatagramReachesTheListenerWithItsEndpointsAndWithoutEthernetPadding()
		{
			var stack = Stack;
			ReceivedUdpPacket received = null;
			// The callback keeps the packet it is given, and the test polls for it below.
			stack.UDPLayer.StartListening(p => received = p, 4444);
			using var wire = new PeerWire();

			var udp = new UdpPacket(5555, 4444) { PayloadData = new byte[] { 1, 2, 3, 4 } };
			var ip = new IPv4Packet(Peer.Address, stack.IPv4Address) { TimeToLive = 64, PayloadPacket = udp };
			// Updated after the IP packet is attached, because the UDP checksum covers the IP
			// pseudo-header.
			udp.UpdateUdpChecksum();
			ip.UpdateIPChecksum();
			var frame = wire.Frame(stack.MAC, EthernetType.IPv4, ip);
			// The frame is 14 + 20 + 8 + 4 = 46 bytes; padding it to the 60-byte Ethernet minimum
			// adds 14 zero bytes after the UDP payload.
			var padded = new byte[60];
			Array.Copy(frame.Bytes, padded, frame.Bytes.Length);
			wire.Send(padded);

			Assert.True(SpinWait.SpinUntil(() => received != null, 5000));
			// Exactly the four payload bytes, without the 14 padding bytes that follow them in the
			// frame.
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, received.GetUdpPayloadData());
			Assert.Equal(new IPEndPoint(Peer.Address, 5555), received.RemoteIPEndpoint);
			Assert.Equal(new IPEndPoint(stack.IPv4Address, 4444), received.LocalIPEndpoint);
		}
	}
}
