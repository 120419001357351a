/*
 * Drives the Art-Net node, port, universe and parser classes directly in the test process, mostly
 * without sending anything over the network. Output ports are bound to recording sinks that copy
 * every DMX frame they are handed, so merging, priority and refresh timing are checked by feeding
 * input and then calling Tick. Other tests push built UDP packets straight into a node's
 * OnPacketRx and read its per-opcode transmit counters, parse hand-built Art-Net byte arrays and
 * serialise them back, and read the OEM table from a file written under the working directory.
 * Universe state lives in the static DmxUniverseManager, so its tests use universe numbers of
 * their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using QuataNex.Common;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.Common.Protocols.E111;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using QuataNex.LPE.Core.Protocols.ArtNet;
using Xunit;
using ArtNetParser = QuataNex.Common.Protocols.ArtNet.PayloadFactory;
using Constants = QuataNex.Common.Protocols.ArtNet.Constants;
using MergeModes = QuataNex.Common.Protocols.E111.Constants.MergeModes;

namespace QuataNex.Tests.ArtNet
{
	/// <summary>
	/// The program's classes driven directly, without the wire.
	/// </summary>
	public class ArtNetInProcessTests
	{
		private const ushort Esta = 0x4F43;
		private const ushort Oem = 0x00FF;

		/// <summary>
		/// xUnit builds a new instance of the class for each test, so logging is set up before
		/// every test.
		/// </summary>
		public ArtNetInProcessTests()
		{
			QuataNex.LPE.Core.Program.SetupLogging();
		}

		/// <summary>Records what a port sends to its output device.</summary>
		private sealed class RecordingGateway : IUSBDMXGateway, IDmxOutputGatewayPort
		{
			/// <summary>
			/// Each frame is cloned on arrival, so later reuse of the sender's buffer cannot change
			/// what was recorded; the lock guards the list against sends and reads on different
			/// threads.
			/// </summary>
			public readonly List<(byte startCode, byte[] data)> Frames = new List<(byte, byte[])>();
			/// <summary>
			/// The gateway lists itself as its only output port, so frames sent to that port land
			/// in this object's own SendDmxPacket.
			/// </summary>
			public IList<IDmxOutputGatewayPort> DmxOutputPorts => new IDmxOutputGatewayPort[] { this };
			public void SendDmxPacket(byte startCode, byte[] data)
			{
				lock (Frames)
					Frames.Add((startCode, (byte[])data.Clone()));
			}
			/// <summary>
			/// Throws if no frame has been recorded yet, so each test ticks the port before reading
			/// it.
			/// </summary>
			public byte[] Last { get { lock (Frames) return Frames.Last().data; } }
		}

		private static byte[] Levels(params byte[] levels) => levels;

		[Fact]
		public void ArtDmxSourcesMergeHtpOrLtpAndAThirdSourceIsDropped()
		{
			var node = new ArtNetNode_III_SingleBinding(Esta, Oem);
			node.SetupPort(0, 5);
			var gateway = new RecordingGateway();
			node.BindPortToOutputDevice(0, gateway);
			var port = node.GetBinding(0).GetOutputPort(0);
			var a = new IPv4Address(2, 0, 0, 1);
			var b = new IPv4Address(2, 0, 0, 2);

			// Source a sends 10,200 and source b sends 100,20; HTP keeps the higher value of each
			// slot, giving 100,200.
			port.IncomingArtDMX(Levels(10, 200), a, node.IPAddress);
			port.IncomingArtDMX(Levels(100, 20), b, node.IPAddress);
			port.Tick(0);
			Assert.Equal(new byte[] { 100, 200 }, gateway.Last.Take(2));
			Assert.True(port.Status.HasFlag(VirtualArtNetPort.PortStatusFlags.MergingHTP));

			// Source a's new frame changes only slot 1, from 200 to 5, and LTP takes the latest
			// change per slot, so the output becomes 100,5.
			port.MergeMode = MergeModes.LTP;
			port.IncomingArtDMX(Levels(10, 5), a, node.IPAddress);
			port.Tick(0);
			Assert.Equal(new byte[] { 100, 5 }, gateway.Last.Take(2));

			// With two sources already merging, a third source's frame is dropped and the output
			// stays 100,5.
			port.IncomingArtDMX(Levels(255, 255), new IPv4Address(2, 0, 0, 3), node.IPAddress);
			port.Tick(0);
			Assert.Equal(new byte[] { 100, 5 }, gateway.Last.Take(2));
		}

		/// <summary>
		/// Runs with the higher-priority source sent both first and last, so the winner cannot
		/// depend on arrival order.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheHigherPrioritySAcnSourceWinsWhicheverSlotItHolds(bool highFirst)
		{
			var node = new ArtNetNode_IV(Esta, Oem, 1);
			node.SetupPort(0, 1);
			var gateway = new RecordingGateway();
			node.BindPortToOutputDevice(0, gateway);
			var port = (ArtNetPortOutputAcn)node.GetBinding(1).GetOutputPort(0);
			port.SetOutputToAcn();

			// Priority 150 carries 20 in its second byte and priority 100 carries 90; the output's
			// first slot is expected to be 20, so the first byte of each array does not reach the
			// output as a slot.
			var sources = new[] { (Guid.NewGuid(), (byte)150, Levels(0, 20)), (Guid.NewGuid(), (byte)100, Levels(0, 90)) };
			foreach (var (cid, priority, data) in highFirst ? sources : Enumerable.Reverse(sources))
				port.IncomingDMP(data, cid, priority);
			port.Tick(0);

			Assert.Equal(20, gateway.Last[0]);
			Assert.True(port.Status.HasFlag(VirtualArtNetPort.PortStatusFlags.ApplyingPriority));
		}

		[Fact]
		public void AnExtendedInputPortKeepsItsNetAndSubNetWhenItsUniverseIsSet()
		{
			var node = new ArtNetNode_IV(Esta, Oem, 1);
			node.SetupPort(0, 0x0123, output: false);
			var port = node.GetBinding(1).GetInputPort(0);

			// Port-Address 0x0123 holds net and sub-net above the low four bits; setting universe
			// 7 replaces only those four bits, so 0x0123 becomes 0x0127.
			port.SetUniverse(7);
			Assert.Equal(0x0127, port.Universe);
		}

		private static ReceivedUdpPacket Received(VirtualArtNetNode node, ArtNetPacket packet, bool broadcast)
		{
			return new ReceivedUdpPacket
			{
				srcMacAddress = PhysicalAddress.Parse("02-AA-00-00-00-01"),
				dstMacAddress = broadcast ? Helper.BroadcastMac : node.GetMAC(0),
				srcIPAddress = new IPv4Address(2, 0, 0, 99),
				dstIPAddress = broadcast ? new IPv4Address(2, 255, 255, 255) : node.IPAddress,
				srcPort = 6454,
				dstPort = 6454,
				ParsedPayload = packet,
			};
		}

		/// <summary>
		/// Reads the node's transmit counter for one opcode, split into broadcast and unicast
		/// sends.
		/// </summary>
		private static int TxCount(VirtualArtNetNode node, Constants.OpCodes opCode, bool broadcast)
		{
			var counter = node.ArtNetPacketCounter[(ushort)opCode];
			return broadcast ? counter.TransmitBroadcast : counter.TransmitUnicast;
		}

		[Fact]
		public void TodRequestTodControlAndArtRdmReachTheResponderOnTheAddressedPort()
		{
			var node = new ArtNetNode_IV_Plus(Esta, Oem, 1);
			// Binding 1 gets port 0 on Port-Address 0x123, where both responders are attached, and
			// port 1 on 0x124, which has none.
			node.SetupPort(0, 0x123);
			node.SetupPort(1, 0x124);
			var binding = node.GetBinding(1);
			var responder = new QuataNex.RdmEmulator.StandardResponders.RdmWLedDriver();
			var offline = new QuataNex.RdmEmulator.StandardResponders.RdmWLedDriver();
			foreach (var r in new[] { offline, responder })
			{
				r.GatewayPort = binding.GetOutputPort(0);
				r.Connect();
			}
			node.Connect();
			// Tests that later start the library in this process must not meet this node on the wire.
			try
			{
				// A responder gone offline since discovery is left out of the table.
				offline.Disconnect();

				// Only the responder still connected is in port 0's table, and port 1's table is
				// empty.
				Assert.Equal(new[] { responder.Uid }, binding.GetOutputPort(0).BuildTodData().Single().ToD);
				Assert.Empty(binding.GetOutputPort(1).BuildTodData().Single().ToD);

				// One broadcast TodRequest under net 1 naming both addresses 0x23 and 0x24 yields
				// one TodData broadcast for each port, so the count is 2.
				node.OnPacketRx(Received(node, new ArtNet_ArtTodRequest { Net = 1, Address = new byte[] { 0x23, 0x24 } }, true));
				node.Tick(DateTime.UtcNow.Ticks);
				Assert.Equal(2, TxCount(node, Constants.OpCodes.OpTodData, true));

				// Flushing address 0x23 makes that port send its table again, raising the count to
				// 3.
				node.OnPacketRx(Received(node, new ArtNet_ArtTodControl { Net = 1, Address = 0x23, Command = Constants.TODControlCommand.AtcFlush }, true));
				node.Tick(DateTime.UtcNow.Ticks);
				Assert.Equal(3, TxCount(node, Constants.OpCodes.OpTodData, true));

				// ArtRdm to the port reaches the responder, whose answer goes back as ArtRdm.
				var request = new RdmPacket(responder.Uid, new RdmUid(0x7FF0, 1u), 0, new GET_DEVICE_INFO());
				// The ArtRdm is serialised and parsed back so the node receives it in the same
				// parsed form it gets from the wire.
				var artRdm = ArtNetParser.ArtNet_Parser(new ArtNet_ArtRdm(request, 0x123).ToArray(), out _);
				node.OnPacketRx(Received(node, artRdm, false));
				node.Tick(DateTime.UtcNow.Ticks);
				responder.Tick(DateTime.UtcNow.Ticks);
				Assert.Equal(1, TxCount(node, Constants.OpCodes.OpRdm, false));

				// A port with RDM disabled lists no responders and passes no ArtRdm on.
				((ArtNetPortOutputPlus)binding.GetOutputPort(0)).RdmDisabled = true;
				Assert.Empty(binding.GetOutputPort(0).BuildTodData().Single().ToD);
				node.OnPacketRx(Received(node, artRdm, false));
				node.Tick(DateTime.UtcNow.Ticks);
				responder.Tick(DateTime.UtcNow.Ticks);
				// The count stays at 1, so no second answer was sent while RDM was disabled on the
				// port.
				Assert.Equal(1, TxCount(node, Constants.OpCodes.OpRdm, false));
			}
			finally
			{
				// Disconnecting in finally keeps a failed assertion from leaving the node and
				// responder connected.
				node.Disconnect();
				responder.Disconnect();
			}
		}

		[Fact]
		public void OemCodesAreReadFromTheTableFile()
		{
			// The table is read once, from Protocols/ArtNet/Art-NetOemCodes.h under the working directory.
			string dir = Path.Combine(Directory.GetCurrentDirectory(), "Protocols", "ArtNet");
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "Art-NetOemCodes.h");
			// Any table already there is kept so finally can restore it; null means there was
			// none, and the written file is then deleted.
			string shipped = File.Exists(file) ? File.ReadAllText(file) : null;
			File.WriteAllText(file,
				"#define OemTestNode 0x7ff0 //Manufacturer: Test Maker ProductName: Test Node NumDmxIn: 0 NumDmxOut: 4 DmxPortPhysical: y RdmSupported: y SupportEmail: a@b.c SupportName: Support CoWeb: example.com\n");
			try
			{
				// A code listed in the table gives its product name and output count; an unlisted
				// code falls back to its value as uppercase hex text.
				Assert.Equal("Test Node", OEM.GetProductName(0x7ff0));
				Assert.Equal(4, OEM.GetOemListing(0x7ff0).NumDmxOut);
				Assert.Equal("0x7FF1", OEM.GetProductName(0x7ff1));
			}
			finally
			{
				// The program's own table, copied beside the tests, stays for the tests that start it.
				if (shipped == null) File.Delete(file); else File.WriteAllText(file, shipped);
			}
		}

		private sealed class RecordingPort : IDmxOutputGatewayPort
		{
			public readonly List<byte[]> Frames = new List<byte[]>();
			/// <summary>
			/// No lock is taken here; frames are added during the Tick calls the test makes on its
			/// own thread.
			/// </summary>
			public void SendDmxPacket(byte startCode, byte[] data) => Frames.Add((byte[])data.Clone());
		}

		[Fact]
		public void DmxUniverseManagerPushesChangedFramesAtTheRefreshRateAndKeepsAlive()
		{
			var output = new RecordingPort();
			// Universe 601 is used only by this test, since the manager's universes are shared
			// static state.
			DmxUniverseManager.SubscribeOutput(601, output);
			var universe = DmxUniverseManager.GetUniverse(601);

			// Channel 1 lands at index 0 of the sent frame, and the first Tick after a change
			// sends the frame at once.
			universe.SetDmx(1, 200);
			long now = DateTime.UtcNow.Ticks;
			universe.Tick(now);
			Assert.Single(output.Frames);
			Assert.Equal(200, output.Frames[0][0]);

			// A second change one millisecond later is held back; it goes out once a Tick comes 30
			// ms on, carrying 50 at index 1.
			universe.SetDmx(2, 50);
			universe.Tick(now + TimeSpan.TicksPerMillisecond);
			Assert.Single(output.Frames);
			universe.Tick(DateTime.UtcNow.Ticks + TimeSpan.TicksPerMillisecond * 30);
			Assert.Equal(2, output.Frames.Count);
			Assert.Equal(50, output.Frames[1][1]);

			// With nothing changed, a frame is still sent once two seconds have passed, as a
			// keep-alive.
			universe.Tick(DateTime.UtcNow.Ticks + TimeSpan.TicksPerSecond * 2);
			Assert.Equal(3, output.Frames.Count);
		}

		[Fact]
		public void DmxCommandLineSetsTheSelectedChannels()
		{
			// "1 thru 5 - 3 + 7" selects 1 to 5, removes 3 and adds 7; the order returned is not
			// relied on, hence the OrderBy.
			Assert.Equal(new[] { 1, 2, 4, 5, 7 }, Dmx_Command_Line.getSelectedChannels("1 thru 5 - 3 + 7").OrderBy(c => c));
			Assert.True(Dmx_Command_Line.ProcessCommand("1 thru 5 - 3 + 7 @ 50", 602));

			var universe = DmxUniverseManager.GetUniverse(602);
			// Level 50 is stored as 50 × 255 / 100 = 127.5 truncated to 127 on each selected
			// channel, with 0 on 3 and 6; getLevel turns 127 back into 127 × 100 / 255 = 49.8,
			// truncated to 49.
			Assert.Equal(new byte[] { 127, 127, 0, 127, 127, 0, 127 }, Enumerable.Range(1, 7).Select(s => universe.GetDmx((ushort)s)));
			Assert.Equal((byte)49, Dmx_Command_Line.getLevel("1 thru 2", 602));
		}

		[Fact]
		public void ArtPollTargetFieldsAreBigEndianAndAlwaysPresent()
		{
			byte[] poll = new byte[22];
			Constants.Art_Net_ID_Array.Select(c => (byte)c).ToArray().CopyTo(poll, 0);
			// The opcode 0x2000 is stored low byte first at offsets 8 and 9, so only byte 9 is
			// set; byte 11 is the low byte of protocol version 14, which is stored high byte
			// first.
			poll[9] = 0x20;
			poll[11] = 14;
			poll[12] = 0x02;
			// Offsets 14 to 21 hold target top, target bottom, ESTA code and OEM code, each high
			// byte first, matching the values the asserts below read.
			new byte[] { 0x01, 0x23, 0x00, 0x10, 0x4F, 0x43, 0x12, 0x34 }.CopyTo(poll, 14);

			var parsed = (ArtNet_ArtPoll)ArtNetParser.ArtNet_Parser(poll, out var opCode);
			Assert.Equal(Constants.OpCodes.OpPoll, opCode);
			Assert.Equal(0x0123, parsed.TargetPortAddressTop);
			Assert.Equal(0x0010, parsed.TargetPortAddressBottom);
			Assert.Equal(0x4F43, parsed.SenderEstaManufacturer);
			Assert.Equal(0x1234, parsed.SenderOem);
			// Serialising the parsed packet must give back the same 22 bytes, so no field is
			// dropped, defaulted or reordered.
			Assert.Equal(poll, parsed.ToArray());
		}

		[Fact]
		public void ArtIpProgReplyReadsBackWhatItWrites()
		{
			var reply = new ArtNet_ArtIpProgReply { ProgIp = new IPv4Address(2, 1, 2, 3), ProgSm = new IPv4Address(255, 0, 0, 0), ProgPort = 6454 };
			byte[] data = reply.ToArray();
			// Bytes 16 to 25 hold the IP, the mask and the port; 6454 is 0x1936, written high byte
			// first.
			Assert.Equal(new byte[] { 2, 1, 2, 3, 255, 0, 0, 0, 0x19, 0x36 }, data.Skip(16).Take(10));

			var parsed = (ArtNet_ArtIpProgReply)ArtNetParser.ArtNet_Parser(data, out _);
			Assert.Equal(reply.ProgIp, parsed.ProgIp);
			Assert.Equal(reply.ProgSm, parsed.ProgSm);
			Assert.Equal(6454, parsed.ProgPort);
		}

		[Fact]
		public void AnUnknownOpCodeIsCountedAsInvalid()
		{
			byte[] payload = new byte[12];
			Constants.Art_Net_ID_Array.Select(c => (byte)c).ToArray().CopyTo(payload, 0);
			// The 8-byte ID is followed by opcode 0xFFFF, which matches no known opcode.
			payload[8] = 0xFF;
			payload[9] = 0xFF;
			var udp = new PacketDotNet.UdpPacket(6454, 6454) { PayloadData = payload };
			// Recalculating fills in the UDP header's length for the 12-byte payload.
			udp.UpdateCalculatedValues();
			var e = new ReceivedUdpPacket { dstPort = 6454, rawData = payload, UDPPayloadOffset = 0, UdpPacket = udp };

			// The invalid-packet counter is static and shared, so it is read first and only the
			// increase of one is checked.
			int invalid = ArtNetListener.InvalidReceivedPackets;
			Assert.False(ArtNetListener.ParsePacket(e, out var opCode, out _));
			Assert.Equal((Constants.OpCodes)0xFFFF, opCode);
			Assert.Equal(invalid + 1, ArtNetListener.InvalidReceivedPackets);
		}
	}
}
