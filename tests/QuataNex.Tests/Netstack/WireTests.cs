/*
 * Runs the program as a separate process through EmulatorProcess and checks a connected Art-Net
 * node from the peer's side: the choice of card and the App stop, start and rescan commands, ARP,
 * unicast and broadcast ping, and the node's web pages. StartNode sends App /Start and a
 * NewArtNetNode command, waits for a state with a connected node, and returns the first node
 * entry. The tests read that entry's ipAdd and mac fields. Checksum is the Internet checksum,
 * which MulticastTests also uses for IGMP.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
using PacketDotNet;
using PacketDotNet.Utils;
using QuataNex.Tests.Support;
using Xunit;

namespace QuataNex.Tests.Netstack
{
	/// <summary>The program started as a user starts it, with one connected Art-Net node, seen from the veth peer.</summary>
	public class WireTests
	{
		private const string NewNode = "{\"commands\":[{\"command\":\"NewArtNetNode\",\"arguments\":{\"template\":\"OC - Art-Net 4 Node\",\"autoConnect\":true}}]}";

		private static JToken StartNode(EmulatorProcess emu)
		{
			emu.Send("App /Start");
			emu.Send(NewNode);
			// Any connected node ends the wait, and the first node entry of that state is
			// returned.
			var state = emu.WaitForState(s => s["nodes"].Any(n => (bool)n["connected"]));
			return state["nodes"].First();
		}

		private static IPAddress Address(JToken node) => IPAddress.Parse((string)node["ipAdd"][0]);

		private static bool Pings(IPAddress address, int tries = 5)
		{
			using var ping = new Ping();
			// Up to tries attempts of 1 s each, returning at the first success.
			for (int i = 0; i < tries; i++)
			{
				if (ping.Send(address, 1000).Status == IPStatus.Success)
					return true;
			}
			return false;
		}

		[Fact]
		public void CardIsChosenAndAppCommandsStopStartAndRescan()
		{
			// A second process given the peer's interface must report that card as networkCard; it
			// is disposed before the main process starts.
			using (var other = EmulatorProcess.Start(Peer.Interface))
			{
				other.Send("App /Start");
				// WaitForState(_ => true) takes the next state line, whatever it holds.
				Assert.Equal(Peer.Interface, (string)other.WaitForState(_ => true)["networkCard"]["name"]);
			}

			using var emu = EmulatorProcess.Start();
			var address = Address(StartNode(emu));
			Assert.True(Pings(address));

			emu.Send("App /Stop");
			emu.WaitForState(_ => true);
			// After App /Stop the node must not answer either of two pings.
			Assert.False(Pings(address, 2));

			// The rescan is sent while the program is stopped, then Start; afterwards the card is
			// VArt-Net again and the node answers.
			emu.Send("App /rNICs");
			emu.Send("App /Start");
			var state = emu.WaitForState(_ => true);
			Assert.Equal("VArt-Net", (string)state["networkCard"]["name"]);
			Assert.True(Pings(address));
		}

		[Fact]
		public void ArpRequestIsAnsweredWithTheNodesMac()
		{
			using var emu = EmulatorProcess.Start();
			var node = StartNode(emu);
			var address = Address(node);
			using var wire = new PeerWire();

			// Asks who has the node's address, with an all-zero target MAC and the peer's MAC and
			// address as the sender.
			var request = new ArpPacket(ArpOperation.Request, PhysicalAddress.Parse("00-00-00-00-00-00"), address, wire.Mac, Peer.Address);
			wire.Send(wire.Frame(PhysicalAddress.Parse("FF-FF-FF-FF-FF-FF"), EthernetType.Arp, request));

			var reply = wire.WaitFor<ArpPacket>(a => a.Operation == ArpOperation.Response && a.SenderProtocolAddress.Equals(address));
			Assert.NotNull(reply);
			Assert.Equal(wire.Mac, reply.TargetHardwareAddress);
			// The state writes MACs with colons, and PhysicalAddress.Parse expects dashes, hence
			// the Replace.
			Assert.Equal(PhysicalAddress.Parse(((string)node["mac"][0]).Replace(":", "-")), reply.SenderHardwareAddress);
		}

		[Fact]
		public void PingIsAnsweredUnicastAndOnTheSubnetBroadcast()
		{
			using var emu = EmulatorProcess.Start();
			var address = Address(StartNode(emu));
			Assert.True(Pings(address));

			using var wire = new PeerWire();
			var broadcast = new IPAddress(address.GetAddressBytes().Take(1).Concat(new byte[] { 255, 255, 255 }).ToArray());
			// 12 bytes: the 8-byte ICMP header plus 4 zero data bytes. The checksum is computed
			// while its field is still zero.
			var echo = new IcmpV4Packet(new ByteArraySegment(new byte[12])) { TypeCode = IcmpV4TypeCode.EchoRequest, Id = 7, Sequence = 1 };
			echo.Checksum = Checksum(echo.Bytes);
			var ip = new IPv4Packet(Peer.Address, broadcast) { TimeToLive = 64, PayloadPacket = echo };
			ip.UpdateIPChecksum();
			wire.Send(wire.Frame(PhysicalAddress.Parse("FF-FF-FF-FF-FF-FF"), EthernetType.IPv4, ip));

			// The reply to the broadcast must come from the node's unicast address.
			var reply = wire.WaitFor<IcmpV4Packet>(p => p.TypeCode == IcmpV4TypeCode.EchoReply && ((IPv4Packet)p.ParentPacket).SourceAddress.Equals(address));
			Assert.NotNull(reply);
			Assert.Equal(7, reply.Id);
		}

		[Fact]
		public void WebPagesAreServedWithTheMarkersFilled()
		{
			using var emu = EmulatorProcess.Start();
			var node = StartNode(emu);
			Assert.True((bool)node["browserSupported"]);
			var address = Address(node);

			emu.Send("Node 1 /OpenBrowser");
			// Waits for the state after OpenBrowser before the page is requested.
			emu.WaitForState(_ => true);
			var page = TcpTests.Get(address, "/");
			Assert.StartsWith("HTTP/1.1 200 OK\r\n", page);
			Assert.Contains($"<td>{address}</td>", page);
			Assert.Contains($"<h1>{(string)node["long"]}</h1>", page);
			// Any "~" left in the page counts as a marker that was not filled.
			Assert.DoesNotContain("~", page);

			Assert.StartsWith("HTTP/1.1 404 Not Found\r\n", TcpTests.Get(address, "/nothing.html"));
		}

		internal static ushort Checksum(byte[] data)
		{
			uint sum = 0;
			// Sums big-endian 16-bit words; an odd last byte is paired with a zero low byte.
			for (int i = 0; i < data.Length; i += 2)
				sum += (uint)(data[i] << 8 | (i + 1 < data.Length ? data[i + 1] : 0));
			// Folds carries back into the low 16 bits until none remain, so 0x1FFFE becomes 0xFFFE
			// + 1 = 0xFFFF.
			while (sum > 0xFFFF)
				sum = (sum & 0xFFFF) + (sum >> 16);
			// The ones' complement of the folded sum, the value to store in a zeroed checksum
			// field.
			return (ushort)~sum;
		}
	}
}
