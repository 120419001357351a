/*
 * Starts the emulator as a separate process, drives it with text commands and reads its JSON state
 * lines, while an Art-Net controller socket on the peer address sends packets and waits for
 * replies. Most tests begin with StartWithNode, which starts the app, adds one connected node from
 * a template and waits until node 1 reports connected. Settings are then changed either from the
 * network (ArtAddress, ArtIpProg, sACN multicast) or through emulator commands, and each change is
 * confirmed by polling until an ArtPollReply shows it or by waiting for a matching state line. The
 * controller and the process are disposed when each test ends.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.Tests.Support;
using Xunit;
using static QuataNex.Tests.ArtNet.ArtNetController;
using Constants = QuataNex.Common.Protocols.ArtNet.Constants;

namespace QuataNex.Tests.ArtNet
{
	/// <summary>
	/// The program started as a user starts it, with a controller on the veth peer.
	/// </summary>
	public class ArtNetWireTests
	{
		private const string ArtNet3 = "OC - Art-Net 3 Node";
		private const string ArtNet4 = "OC - Art-Net 4 Node";
		private const string ArtNet4Plus = "OC - Art-Net 4 Plus Node";
		private const string ArtNet4DE = "OC - Art-Net 4 DE Node";

		/// <summary>
		/// Returns the first state line in which node 1 exists and is connected, so callers can
		/// read its IP and settings from it.
		/// </summary>
		private static JObject StartWithNode(EmulatorProcess emu, string template)
		{
			emu.Send("App /Start");
			emu.Send(NewNode(template, true));
			return emu.WaitForState(s => (bool?)Node(s, 1)?["connected"] == true);
		}

		private static ArtNet_ArtAddress Address(byte bindIndex, Constants.NodeConfigurationCommands command)
		{
			return new ArtNet_ArtAddress { BindIndex = bindIndex, Command = (byte)command, AcnPriority = 255 };
		}

		/// <summary>
		/// Clears earlier packets before polling, so only a reply received after this poll for the
		/// given node can satisfy the predicate.
		/// </summary>
		private static ArtNet_ArtPollReply PollFor(ArtNetController controller, IPAddress nodeIp, Func<ArtNet_ArtPollReply, bool> predicate)
		{
			controller.Clear();
			controller.Send(new ArtNet_ArtPoll(), Broadcast);
			return controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp) && predicate(r));
		}

		[Fact]
		public void NewArtNetNodeBuildsTheTemplatesNodesWithinTheLicence()
		{
			using var emu = EmulatorProcess.Start();
			emu.Send("App /Start");
			// qty 2 builds two nodes from one request; randomName gives each a long name matching
			// the pattern below, and incrementUniverse moves the second node's universes on from 1
			// to 4 to 5 to 8.
			emu.Send(NewNode(ArtNet3, true, ",\"qty\":2,\"randomName\":true,\"incrementUniverse\":true"));
			emu.Send(NewNode("No such template", true));
			emu.Send(NewNode(ArtNet4, true));
			emu.Send(NewNode(ArtNet4Plus, false));
			emu.Send(NewNode(ArtNet4DE, false));
			// Five requests name a template but one name is unknown; waiting for at least five
			// nodes and then finding exactly five shows the unknown template adds none.
			var state = emu.WaitForState(s => s["nodes"].Count() >= 5);

			var nodes = state["nodes"].ToArray();
			Assert.Equal(5, nodes.Length);
			Assert.Equal(new[] { "ArtNetNode_III_SingleBinding", "ArtNetNode_III_SingleBinding", "ArtNetNode_IV", "ArtNetNode_IV_Plus", "ArtNetNode_IV_DE" },
				nodes.Select(n => (string)n["typeName"]));
			// The Unlicensed Edition connects one node only.
			Assert.Equal(new[] { true, false, false, false, false }, nodes.Select(n => (bool)n["connected"]));
			// Binding counts per template, in the order the nodes were added: one for each Art-Net
			// 3 node, four for Art-Net 4, two for Plus and four for DE.
			Assert.Equal(new[] { 1, 1, 4, 2, 4 }, nodes.Select(n => n["bindings"].Count()));

			var names = new Regex(@"^((Stage Left|Centre Stage|Stage Right|Front of House|Sub Stage) )?(Fly Floor|Electrics Gallery|Control Room|Dimmer Room|Trap|Proscenium|Orchestra Pit) \d+$");
			Assert.Matches(names, (string)nodes[0]["long"]);
			Assert.Matches(names, (string)nodes[1]["long"]);
			Assert.Equal(new[] { 1, 2, 3, 4 }, nodes[0]["bindings"][0]["OutputPorts"].Select(p => (int)p["universe"]));
			Assert.Equal(new[] { 5, 6, 7, 8 }, nodes[1]["bindings"][0]["OutputPorts"].Select(p => (int)p["universe"]));
		}

		[Fact]
		public void ArtPollIsAnsweredWithOneReplyPerBinding()
		{
			using var emu = EmulatorProcess.Start();
			var state = StartWithNode(emu, ArtNet4);
			var node = Node(state, 1);
			var nodeIp = NodeIp(state, 1);
			using var controller = new ArtNetController();

			controller.Send(new ArtNet_ArtPoll(), Broadcast);
			// An Art-Net 4 node answers one poll with one reply per binding, four here, sorted by
			// BindIndex so the checks do not rest on arrival order.
			var replies = controller.ReceiveMany<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp), 4).OrderBy(r => r.BindIndex).ToList();

			Assert.Equal(new byte[] { 1, 2, 3, 4 }, replies.Select(r => r.BindIndex));
			Assert.Equal((string)node["short"], replies[0].ShortName);
			Assert.Equal((string)node["long"], replies[0].LongName);
			// Each reply's short name is the port name of the binding it describes, so only the
			// first reply carries the node's own short name.
			Assert.Equal(node["bindings"].Select(b => (string)b["PortName"]), replies.Select(r => r.ShortName));
			foreach (var reply in replies)
			{
				Assert.Equal((string)node["mac"][0], reply.Mac.ToString());
				Assert.Equal(nodeIp, reply.BindIp);
				Assert.Equal((ushort)node["esta"], reply.ESTA);
				Assert.Equal((ushort)node["oem"], reply.OEM);
				Assert.Equal(1, reply.NumberOfPorts);
				Assert.Equal(Constants.PortTypeFlags.OUTPUT, reply.PortTypes[0]);
				Assert.Equal(Constants.PortTypeFlags.DMX, reply.PortTypes[1]);
				// Each binding's single port reports a universe of its bind index minus one, so
				// bindings 1 to 4 cover universes 0 to 3.
				Assert.Equal(reply.BindIndex - 1, reply.SwOut[0]);
				// Indicators normal (bits 6-7 set), RDM capable, booted from flash (bit 2 clear).
				Assert.Equal(0xC2, reply.Status1 & 0xC6);
				// Web page, 15-bit Port-Address, sACN switchable.
				Assert.Equal(0x19, reply.Status2 & 0x19);
				Assert.StartsWith("#0001 [", reply.NodeReport);
			}

			controller.Clear();
			// The /poll command also yields one reply per binding, without the controller sending
			// an ArtPoll.
			emu.Send("Node 1 /poll");
			Assert.Equal(4, controller.ReceiveMany<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp), 4).Count);
		}

		[Fact]
		public void TargetedArtPollIsAnsweredOnlyByNodesWithAPortInRange()
		{
			using var emu = EmulatorProcess.Start();
			var state = StartWithNode(emu, ArtNet3);
			var nodeIp = NodeIp(state, 1);
			using var controller = new ArtNetController();

			// The Art-Net 3 template's ports carry universes 0 to 3.
			controller.Send(new ArtNet_ArtPoll { Flags = 0x20, TargetPortAddressBottom = 0x003, TargetPortAddressTop = 0x200 }, Broadcast);
			controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp));
			// The power-up reply may come in late; wait until the node is quiet.
			while (!controller.NoneWithin<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp), 1000)) { }

			// A range of 0x100 to 0x200 leaves out every universe from 0 to 3, so no reply may
			// come within 1.5 seconds.
			controller.Send(new ArtNet_ArtPoll { Flags = 0x20, TargetPortAddressBottom = 0x100, TargetPortAddressTop = 0x200 }, Broadcast);
			Assert.True(controller.NoneWithin<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp), 1500));
		}

		[Fact]
		public void ArtDmxReachesTheImplementedPortAndMergeCommandsShowInTheNextReply()
		{
			using var emu = EmulatorProcess.Start();
			var state = StartWithNode(emu, ArtNet4);
			var nodeIp = NodeIp(state, 1);
			using var controller = new ArtNetController();

			// A full frame of 512 slots at 200 on net 0, sub-universe 0 is aimed at Port-Address
			// 0.
			controller.Send(new ArtNet_ArtDmx { Net = 0, SubUni = 0, Data = Enumerable.Repeat((byte)200, 512).ToArray() }, Broadcast);
			var reply = PollFor(controller, nodeIp, r => r.BindIndex == 1 && r.GoodOutput[0].HasFlag(Constants.OutputStatusFlags.DATA));
			// Universe 0 is only on port 0 of binding 1; the unimplemented ports of that binding get nothing.
			Assert.All(new uint[] { 1, 2, 3 }, i => Assert.False(reply.GoodOutput[i].HasFlag(Constants.OutputStatusFlags.DATA)));
			Assert.False(reply.GoodOutput[0].HasFlag(Constants.OutputStatusFlags.LTP));

			emu.Send("Node 1 /Binding 1 /Port 1 /Merge LTP");
			// The state line shows the merge mode as text, and "1" is what it reads after /Merge
			// LTP.
			emu.WaitForState(s => MergeMode(s) == "1");
			PollFor(controller, nodeIp, r => r.BindIndex == 1 && r.GoodOutput[0].HasFlag(Constants.OutputStatusFlags.LTP));

			// Clearing the merge keeps the merge mode.
			emu.Send("Node 1 /Binding 1 /Port 1 /ClearMerge");
			// Waits for the port to show no data, then checks that the mode is still "1".
			Assert.Equal("1", MergeMode(emu.WaitForState(s => !(bool)FirstPort(s)["hasData"])));
			reply = PollFor(controller, nodeIp, r => r.BindIndex == 1);
			Assert.False(reply.GoodOutput[0].HasFlag(Constants.OutputStatusFlags.DATA));
			Assert.True(reply.GoodOutput[0].HasFlag(Constants.OutputStatusFlags.LTP));
		}

		[Fact]
		public void ArtAddressProgramsNamesSwitchesAndTheNodesCommands()
		{
			using var emu = EmulatorProcess.Start();
			var state = StartWithNode(emu, ArtNet3);
			var nodeIp = NodeIp(state, 1);
			using var controller = new ArtNetController();

			var program = Address(0, Constants.NodeConfigurationCommands.AcLedLocate);
			program.ShortName = "Prog short";
			program.LongName = "Programmed by ArtAddress";
			// The high bit of NetSwitch, SubSwitch and SwOut marks a value to program and the low
			// bits are taken: 0x85 gives net 5, 0x83 sub-net 3 and 0x89 universe 9 on port 2,
			// while ports 0, 1 and 3 keep 0, 1 and 3.
			program.NetSwitch = 0x85;
			program.SubSwitch = 0x83;
			program.SwOut[2] = 0x89;
			controller.Send(program, Broadcast);
			var reply = controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp) && r.ShortName == "Prog short");
			Assert.Equal("Programmed by ArtAddress", reply.LongName);
			Assert.Equal(5, reply.NetSwitch);
			Assert.Equal(3, reply.SubSwitch);
			Assert.Equal(new byte[] { 0, 1, 9, 3 }, reply.SwOut.ToArray());
			// AcLedLocate shows as 01 in the top two bits of Status1, that is 0x40, where the
			// normal indicator state is 0xC0.
			Assert.Equal(0x40, reply.Status1 & 0xC0);
			Assert.Equal(0x20, reply.Status1 & 0x30);

			controller.Send(Address(0, Constants.NodeConfigurationCommands.AcMergeLtp1), Broadcast);
			// AcMergeLtp1 applies to port 1, so GoodOutput[1] is the entry checked.
			controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp) && r.GoodOutput[1].HasFlag(Constants.OutputStatusFlags.LTP));
			controller.Send(Address(0, Constants.NodeConfigurationCommands.AcLedNormal), Broadcast);
			controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp) && (r.Status1 & 0xC0) == 0xC0);

			// Node 1 is disconnected before the Plus node is added, and the new node, at index 2,
			// is expected to connect.
			emu.Send("Node 1 /Disconnect");
			emu.Send(NewNode(ArtNet4Plus, true));
			state = emu.WaitForState(s => (bool?)Node(s, 2)?["connected"] == true);
			nodeIp = NodeIp(state, 2);

			controller.Send(Address(1, Constants.NodeConfigurationCommands.AcAcnSel0), Broadcast);
			controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp) && r.BindIndex == 1 && r.GoodOutput[0].HasFlag(Constants.OutputStatusFlags.SACN));
			controller.Send(Address(1, Constants.NodeConfigurationCommands.AcFailZero), Broadcast);
			// AcFailZero is expected to show as 01 in the top two bits of Status3.
			controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp) && (r.Status3 & 0xC0) == 0x40);
			controller.Send(Address(2, Constants.NodeConfigurationCommands.AcStyleConstant0), Broadcast);
			// The equality, not HasFlag, means AcStyleConstant0 on binding 2 sets the output-style
			// bit of GoodOutputB and no other bit.
			controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp) && r.BindIndex == 2 && r.GoodOutputB[0] == Constants.OutputStatusFlagsB.OUTPUT_STYLE);
			var priority = Address(2, Constants.NodeConfigurationCommands.AcRdmDisable0);
			priority.AcnPriority = 150;
			controller.Send(priority, Broadcast);
			reply = controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp) && r.BindIndex == 2 && r.GoodOutputB[0].HasFlag(Constants.OutputStatusFlagsB.RDM));
			// The priority of 150 sent with AcRdmDisable0 comes back in the reply's SwVideo field
			// of binding 2.
			Assert.Equal(150, reply.SwVideo);
			// Plus nodes can switch output style and RDM, and set a fail-safe mode.
			Assert.Equal(0xC0, reply.Status2 & 0xC0);
			Assert.Equal(0x20, reply.Status3 & 0x20);
		}

		[Fact]
		public void ArtIpProgProgramsAndResetsTheAddress()
		{
			using var emu = EmulatorProcess.Start();
			var state = StartWithNode(emu, ArtNet3);
			var defaultIp = NodeIp(state, 1);
			// The new address keeps the first octet of the peer address, so it stays on the peer's
			// network under the default mask 255.0.0.0.
			byte net = Peer.Address.GetAddressBytes()[0];
			var newIp = new IPv4Address(net, 10, 20, 30);
			using var controller = new ArtNetController();

			// Broadcasts are refused and reported.
			controller.Send(new ArtNet_ArtIpProg { Command = Constants.IPProgCommandFlags.PROGRAM | Constants.IPProgCommandFlags.IPAddress, ProgIp = newIp, ProgSm = new IPv4Address(255, 0, 0, 0) }, Broadcast);
			// The refusal is visible only in the node report of the next ArtPollReply.
			controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(defaultIp) && r.NodeReport.Contains("not allowed"));
			Assert.True(controller.NoneWithin<ArtNet_ArtIpProgReply>(r => true, 500));

			controller.Send(new ArtNet_ArtIpProg { Command = Constants.IPProgCommandFlags.PROGRAM | Constants.IPProgCommandFlags.IPAddress | Constants.IPProgCommandFlags.SubnetMask, ProgIp = newIp, ProgSm = new IPv4Address(255, 255, 0, 0) }, defaultIp);
			var reply = controller.Receive<ArtNet_ArtIpProgReply>();
			Assert.Equal(newIp, reply.ProgIp);
			Assert.Equal(new IPv4Address(255, 255, 0, 0), reply.ProgSm);
			Assert.Equal(6454, reply.ProgPort);
			emu.Send("Node 1 /Expand");
			// The node's address in the emulator's state is expected to follow the programmed one.
			emu.WaitForState(s => NodeIp(s, 1).Equals(newIp));

			controller.Send(new ArtNet_ArtIpProg { Command = Constants.IPProgCommandFlags.PROGRAM | Constants.IPProgCommandFlags.SetToDefault, ProgIp = IPv4Address.Zero, ProgSm = IPv4Address.Zero }, newIp);
			reply = controller.Receive<ArtNet_ArtIpProgReply>();
			Assert.Equal(defaultIp, reply.ProgIp);
			Assert.Equal(new IPv4Address(255, 0, 0, 0), reply.ProgSm);
		}

		/// <summary>An E1.31 data packet: root, framing and DMP layers.</summary>
		private static byte[] SAcnPacket(Guid cid, byte priority, ushort universe, byte level)
		{
			const int slots = 512;
			// 126 bytes of headers come before the 512 slots; byte 125 is left 0 as the DMX start
			// code.
			var p = new byte[126 + slots];
			// Writes a 16-bit value high byte first, as every multi-byte field here is big-endian.
			void U16(int at, int v) { p[at] = (byte)(v >> 8); p[at + 1] = (byte)v; }
			U16(0, 0x0010);
			System.Text.Encoding.ASCII.GetBytes("ASC-E1.17").CopyTo(p, 4);
			// Each layer's length covers from its own start to the end of the packet, combined
			// with 0x7000 for the flags; for the root layer at 16 that is 638 − 16 = 622.
			U16(16, 0x7000 | (p.Length - 16));
			// Root and framing vectors are four bytes wide, so only their low bytes, at 21 and 43,
			// need setting.
			p[21] = 0x04;
			cid.ToByteArray().CopyTo(p, 22);
			U16(38, 0x7000 | (p.Length - 38));
			p[43] = 0x02;
			System.Text.Encoding.ASCII.GetBytes("test controller").CopyTo(p, 44);
			p[108] = priority;
			// Bytes 109 to 112 before the universe (sync address, sequence number and options)
			// stay zero.
			U16(113, universe);
			U16(115, 0x7000 | (p.Length - 115));
			p[117] = 0x02;
			p[118] = 0xA1;
			U16(121, 1);
			// The property count is 513: the start code plus 512 slots.
			U16(123, slots + 1);
			for (int i = 0; i < slots; i++)
				p[126 + i] = level;
			return p;
		}

		[Fact]
		public void SAcnModePortJoinsItsGroupAndMergesTheSourcesByPriority()
		{
			using var emu = EmulatorProcess.Start();
			var state = StartWithNode(emu, ArtNet4);
			var nodeIp = NodeIp(state, 1);
			using var controller = new ArtNetController();

			var toAcn = Address(1, Constants.NodeConfigurationCommands.AcAcnSel0);
			// SwOut 0x81 programs universe 1 on port 0, the universe both sACN packets below are
			// sent on.
			toAcn.SwOut[0] = 0x81;
			controller.Send(toAcn, Broadcast);
			controller.Receive<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp) && r.BindIndex == 1 && r.SwOut[0] == 1 && r.GoodOutput[0].HasFlag(Constants.OutputStatusFlags.SACN));

			using var sender = new UdpClient(new IPEndPoint(Peer.Address, 0));
			var group = new IPEndPoint(IPAddress.Parse("239.255.0.1"), 5568);
			var high = SAcnPacket(Guid.NewGuid(), 150, 1, 20);
			var low = SAcnPacket(Guid.NewGuid(), 100, 1, 10);
			// The low-priority packet goes first, so the expected result does not rest on the
			// winning source arriving first.
			sender.Send(low, low.Length, group);
			sender.Send(high, high.Length, group);

			PollFor(controller, nodeIp, r => r.BindIndex == 1 && r.GoodOutput[0].HasFlag(Constants.OutputStatusFlags.DATA | Constants.OutputStatusFlags.MERGING));
			// HasSAcnData, HasSAcnMulticastData and ApplyingPriority.
			const int flags = 0x1000 | 0x4000 | 0x80;
			emu.Send("Node 1 /Expand");
			// All three status bits must be set in the same state line.
			emu.WaitForState(s => ((int)FirstPort(s)["status"] & flags) == flags);
		}

		private static JToken FirstPort(JObject state) => Node(state, 1)["bindings"][0]["OutputPorts"][0];

		private static string MergeMode(JObject state) => (string)FirstPort(state)["mergeMode"];

		/// <summary>
		/// Null when the node is missing or its counters are absent from the state, as happens
		/// after /Collapse.
		/// </summary>
		private static int? Counter(JObject state, int node, string name) => (int?)Node(state, node)?["counters"]?[name];

		[Fact]
		public void NodeCommandsActOnTheNodesAndAnIndexWithNoNodeIsReported()
		{
			using var emu = EmulatorProcess.Start();
			var state = StartWithNode(emu, ArtNet4Plus);
			emu.Send(NewNode(ArtNet3, false));
			state = emu.WaitForState(s => Node(s, 2) != null);
			var nodeIp = NodeIp(state, 1);
			using var controller = new ArtNetController();

			var command = new ArtNet_ArtCommand { EstaManufacturer = 0xFFFF };
			command.AddCommand("SwoutText", "Playback");
			controller.Send(command, Broadcast);
			controller.Send(new ArtNet_ArtPoll(), Broadcast);
			controller.ReceiveMany<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp), 2);
			emu.Send("Node 1 /Expand");
			// Waits until node 1 has received packets and sent at least two, then keeps the sent
			// total to compare with after the reset.
			var sent = Counter(emu.WaitForState(s => Counter(s, 1, "rxTotalPackets") > 0 && Counter(s, 1, "txTotalPackets") >= 2), 1, "txTotalPackets");
			// The sent total must fall below the kept value after /rc, and the same check is
			// repeated for /ClearCounters below.
			emu.Send("Node 1 /rc");
			// The node's own replies may be counted again before the state line is written.
			emu.WaitForState(s => Counter(s, 1, "txTotalPackets") < sent);
			controller.Send(new ArtNet_ArtPoll(), Broadcast);
			controller.ReceiveMany<ArtNet_ArtPollReply>(r => r.IpAddress.Equals(nodeIp), 2);
			emu.Send("Node 1 /Expand");
			sent = Counter(emu.WaitForState(s => Counter(s, 1, "txTotalPackets") >= 2), 1, "txTotalPackets");
			emu.Send("Node 1 /ClearCounters");
			emu.WaitForState(s => Counter(s, 1, "txTotalPackets") < sent);

			emu.Send("Node 1 /Collapse");
			// Collapsing drops the counters from the node's state and expanding brings them back.
			emu.WaitForState(s => Node(s, 1)["counters"] == null);
			emu.Send("Node 1 /Expand");
			emu.WaitForState(s => Node(s, 1)["counters"] != null);

			emu.Send("Node 1 /ToggleSquawk");
			emu.WaitForState(s => (bool?)Node(s, 1)["squawk"] == true);
			emu.Send("Node 1 /ToggleSquawk");
			emu.WaitForState(s => (bool?)Node(s, 1)["squawk"] == false);

			// Index -1 sends the command to every node.
			emu.Send("Node -1 /Disconnect");
			emu.WaitForState(s => s["nodes"].All(n => !(bool)n["connected"]));
			emu.Send("Node 2 /Connect");
			emu.WaitForState(s => (bool)Node(s, 2)["connected"]);
			// With node 2 connected on its own, /Connect for all nodes still leaves node 1
			// disconnected.
			emu.Send("Node -1 /Connect");
			// A predicate that is always true takes the next state line as it comes.
			state = emu.WaitForState(s => true);
			Assert.False((bool)Node(state, 1)["connected"]);

			// An index with no node must be logged while the process keeps running; waiting for
			// node 2 to collapse shows the commands before it were handled before the log is read,
			// including the ArtCommand text sent earlier.
			emu.Send("Node 9 /Expand /Connect");
			emu.Send("Node 2 /Collapse");
			emu.WaitForState(s => Node(s, 2)["counters"] == null);
			Assert.Contains("No node at index 9", emu.Log);
			Assert.Contains("SwoutText=Playback", emu.Log);
			Assert.False(emu.HasExited);
		}
	}
}
