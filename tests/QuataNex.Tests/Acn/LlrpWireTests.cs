/*
 * Tests the LLRP target of an emulated RDMnet device by acting as an LLRP manager over UDP
 * multicast from the Peer address. The test starts the emulator, adds an RDMnet device node and
 * waits until it is connected. Manager then sends probe requests and RDM commands to the request
 * group and collects only the replies addressed to its own CID from the response group. The test
 * checks which probes are answered, by filter, UID range and known list. It then checks that an
 * LLRP RDM GET of DEVICE_INFO is answered by the same target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Tests.Support;
using Xunit;
using static QuataNex.Common.Protocols.E120.Constants;
using static QuataNex.Tests.ArtNet.ArtNetController;
using static QuataNex.Tests.Rdm.RdmController;
using LlrpConstants = QuataNex.Common.Protocols.E133.LLRP.Constants;

namespace QuataNex.Tests.Acn
{
	/// <summary>
	/// An LLRP manager on the veth peer talking to the LLRP target of an RDMnet device made by NewArtNetNode.
	/// </summary>
	public class LlrpWireTests
	{
		/// <summary>
		/// Managers send here; targets answer on the Responses group, which is the only group
		/// Manager joins.
		/// </summary>
		private static readonly IPEndPoint Requests = new IPEndPoint(IPAddress.Parse("239.255.250.133"), LlrpConstants.LLRP_PORT);
		private static readonly IPAddress Responses = IPAddress.Parse("239.255.250.134");
		/// <summary>
		/// Receive keeps only packets whose destination CID equals this one, so replies meant for
		/// any other CID are skipped.
		/// </summary>
		private static readonly Guid ManagerCid = Guid.NewGuid();

		private sealed class Manager : IDisposable
		{
			private readonly UdpClient udp;

			public Manager()
			{
				udp = new UdpClient(AddressFamily.InterNetwork);
				// ReuseAddress lets this socket share the LLRP port with other sockets on the same
				// host that also bind it.
				udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				udp.Client.Bind(new IPEndPoint(IPAddress.Any, LlrpConstants.LLRP_PORT));
				// Joins the response group on the Peer interface, then makes outgoing multicast
				// leave from that same address.
				udp.JoinMulticastGroup(Responses, Peer.Address);
				udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, Peer.Address.GetAddressBytes());
			}

			public void Probe(uint transaction, RdmUid lower, RdmUid upper, ushort filter = 0, params RdmUid[] known)
			{
				var packet = new LlrpPacket(LlrpConstants.LLRP_VECTORS.PROBE_REQUEST);
				// The broadcast CID lets any target answer; each reply carries the target's own
				// CID as sender, which the test later reuses.
				packet.LlrpPdu.DestinationCid = LlrpConstants.LLRP_BROADCAST_CID;
				packet.LlrpPdu.TransactionNumber = transaction;
				var request = (LlrpProbeRequestPdu)packet.LlrpPdu.LlrpMessage;
				request.LowerUID = lower;
				request.UpperUID = upper;
				request.Filter = filter;
				request.KnownUIDs.AddRange(known);
				Send(packet);
			}

			public void Send(LlrpPacket packet)
			{
				packet.Root.SenderCid = ManagerCid;
				var bytes = AcnPacket.WritePacketToArray(packet);
				udp.Send(bytes, bytes.Length, Requests);
			}

			/// <summary>LLRP packets for this manager received within the time given.</summary>
			public List<LlrpPacket> Receive(TimeSpan time, int stopAfter = int.MaxValue)
			{
				var received = new List<LlrpPacket>();
				var until = DateTime.UtcNow + time;
				while (received.Count < stopAfter && DateTime.UtcNow < until)
				{
					// The timeout is reset to the time left before each receive and is at least 1
					// ms, because 0 would mean waiting forever. A timeout raises SocketException,
					// which is swallowed so the loop ends at the deadline.
					udp.Client.ReceiveTimeout = Math.Max(1, (int)(until - DateTime.UtcNow).TotalMilliseconds);
					try
					{
						IPEndPoint from = null;
						// Anything that is not LLRP or is addressed to another CID is dropped, but
						// it still uses up the remaining wait.
						if (AcnPacket.ReadPacket(new EthernetBinaryReader(udp.Receive(ref from))) is LlrpPacket packet && packet.LlrpPdu.DestinationCid == ManagerCid)
							received.Add(packet);
					}
					catch (SocketException)
					{
					}
				}
				return received;
			}

			public void Dispose() => udp.Dispose();
		}

		[Fact]
		public void ProbeRequestsAreAnsweredAsTheFilterRangeAndKnownListSayAndLlrpRdmIsAnswered()
		{
			using var emu = EmulatorProcess.Start();
			emu.Send("App /Start");
			emu.Send(NewNode("OC - RDMnet Device", true));
			emu.WaitForState(s => (bool?)Node(s, 1)?["connected"] == true);
			using var manager = new Manager();

			LlrpPacket first = null;
			// Up to five probes, transactions 1 to 5, each wait 3 s for a single reply, so a
			// target that misses the first probe still gets found.
			for (uint attempt = 1; first == null && attempt <= 5; attempt++)
			{
				manager.Probe(attempt, RdmUid.MinimumUid, RdmUid.MaximumUid);
				first = manager.Receive(TimeSpan.FromSeconds(3), 1).FirstOrDefault();
			}
			Assert.True(first != null, "No probe reply. Log:\n" + emu.Log);
			var reply = Assert.IsType<LlrpProbeReplyPdu>(first.LlrpPdu.LlrpMessage);
			Assert.Equal(LlrpConstants.LLRP_COMPONENT_TYPES.RPT_DEVICE, (LlrpConstants.LLRP_COMPONENT_TYPES)reply.ComponentType);
			// The target's CID and UID taken from this reply address the filtered probes and the
			// RDM command below.
			var targetCid = first.Root.SenderCid;
			var uid = reply.UID;

			// Brokers only; a range without the target; the target already known: no reply to any.
			manager.Probe(100, RdmUid.MinimumUid, RdmUid.MaximumUid, 0x0002);
			manager.Probe(101, new RdmUid(0x0001, 1u), new RdmUid(0x0001, 2u));
			manager.Probe(102, RdmUid.MinimumUid, RdmUid.MaximumUid, 0, new RdmUid(0x0001, 1u), uid);
			// The wait covers all three probes, so an empty result means none of them was
			// answered.
			Assert.Empty(manager.Receive(TimeSpan.FromSeconds(2.5)));
			// Filter bit 1 only silences devices that are connected to a broker.
			manager.Probe(103, uid, uid, 0x0001);
			// Exactly one reply, carrying transaction 103, is expected for a range that holds only
			// the target's UID.
			Assert.Equal(103u, Assert.Single(manager.Receive(TimeSpan.FromSeconds(2.5))).LlrpPdu.TransactionNumber);

			var rdm = new LlrpPacket(LlrpConstants.LLRP_VECTORS.RDM_CMD);
			rdm.LlrpPdu.DestinationCid = targetCid;
			rdm.LlrpPdu.TransactionNumber = 200;
			((RptCommandPdu)rdm.LlrpPdu.LlrpMessage).RdmData = new RdmPacket(uid, Uid, 0, new RdmPayload(RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_INFO, new byte[0]));
			manager.Send(rdm);
			var answer = Assert.Single(manager.Receive(TimeSpan.FromSeconds(3), 1));
			// The answer must echo transaction 200 and come from the same CID that answered the
			// probes.
			Assert.Equal((200u, targetCid), (answer.LlrpPdu.TransactionNumber, answer.Root.SenderCid));
			var response = Assert.IsType<RptCommandPdu>(answer.LlrpPdu.LlrpMessage).RdmData;
			Assert.Equal((ushort)RDM_PID.DEVICE_INFO, response.ParameterId);
			Ack(response);
		}
	}
}
