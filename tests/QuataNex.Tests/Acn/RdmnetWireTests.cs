/*
 * Starts the program through EmulatorProcess and drives it with text lines, both typed commands
 * such as "App /Start" and JSON envelopes built by Command, while it reads state back as JSON
 * objects. An RdmnetBroker bound to Peer.Address plays the controller side of RDMnet. A test
 * creates a node and either points it at the broker or lets it find an advertised one. It then
 * waits in Connected for both the broker's CONNECT and the node's connectedToBroker flag, sends
 * RDM requests with Ask and unpacks the answering notification with Responses. Each wait is
 * bounded, and broker and process are disposed by using at the end of each test.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols.E133.Broker;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Stubs.Broker;
using QuataNex.Tests.Support;
using Xunit;
using static QuataNex.Common.Protocols.E120.Constants;
using static QuataNex.Tests.ArtNet.ArtNetController;
using static QuataNex.Tests.Rdm.RdmController;
using BrokerConstants = QuataNex.Common.Protocols.E133.Broker.Constants;
using E133Constants = QuataNex.Common.Protocols.E133.Constants;
using RPT_STATUS_VECTORS = QuataNex.Common.Protocols.E133.RPT.Constants.RPT_STATUS_VECTORS;

namespace QuataNex.Tests.Acn
{
	/// <summary>
	/// The program started as a user starts it, an RDMnet device made by NewArtNetNode, and the stand-in broker on
	/// the veth peer acting as the controller.
	/// </summary>
	public class RdmnetWireTests
	{
		/// <summary>
		/// The bound for most waits here; the reconnect after a silent drop needs longer and waits
		/// 60 s instead.
		/// </summary>
		internal static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
		/// <summary>
		/// Node type names passed to NewNode.
		/// </summary>
		private const string Device = "OC - RDMnet Device";
		private const string Gateway = "OC - RDMnet Gateway";

		/// <summary>
		/// arguments is pasted in unescaped, so it must already be valid JSON members: Command("X",
		/// "\"device\":1") yields {"commands":[{"command":"X","arguments":{"device":1}}]}.
		/// </summary>
		internal static string Command(string name, string arguments) =>
			"{\"commands\":[{\"command\":\"" + name + "\",\"arguments\":{" + arguments + "}}]}";

		/// <summary>
		/// Without advertise, the device can reach this broker only when SetBrokerConnection gives
		/// it the address and port; the caller disposes the broker.
		/// </summary>
		internal static RdmnetBroker StartBroker(bool advertise = false)
		{
			var broker = new RdmnetBroker(Peer.Address);
			broker.Start();
			if (advertise)
				broker.Advertise();
			return broker;
		}

		/// <summary>Sends a request through the broker and returns the notification that answers it.</summary>
		internal static RptPacket Ask(RdmnetBroker broker, RdmUid device, ushort endpoint, RDM_COMMAND_CLASS cc, RDM_PID pid, RdmUid responder = null, params byte[] data)
		{
			// The RDM destination defaults to the device itself and the source is the broker's
			// UID; the returned sequence number ties the notification to this request.
			var sequence = broker.SendRequest(device, endpoint, new RdmPacket(responder ?? device, broker.Uid, 0, new RdmPayload(cc, pid, data)));
			// Only a notification carrying that sequence number matches; a null result fails the
			// assertion.
			var notification = broker.WaitNotification(n => n.RptPdu.SequenceNumber == sequence, Wait);
			Assert.NotNull(notification);
			return notification;
		}

		internal static RdmPacket[] Responses(RptPacket notification)
		{
			// The first command must be the request itself rather than a response; everything
			// after it is returned, so a notification with one answer gives a one-element array.
			var commands = Assert.IsType<RptNotificationPdu>(notification.RptPdu.RptMessage).Commands;
			Assert.False(commands[0].RdmData.IsResponse);
			return commands.Skip(1).Select(c => c.RdmData).ToArray();
		}

		private static RdmUid Connected(RdmnetBroker broker, EmulatorProcess emu, out ConnectPdu connect, StringBuilder brokerLog = null)
		{
			connect = broker.WaitConnect(Wait);
			// The failure message carries the process log and, when given, the broker log.
			Assert.True(connect != null, "No CONNECT reached the broker. Log:\n" + emu.Log + "\nBroker:\n" + brokerLog);
			// Single fails if more than one client is connected; the UID returned is the one the
			// broker holds for the client.
			var uid = broker.ConnectedClients.Single().Uid;
			// The broker seeing CONNECT is not enough; the node's own state must also report
			// connectedToBroker.
			Poll(emu, s => (bool?)Node(s, 1)?["connectedToBroker"] == true);
			return uid;
		}

		/// <summary>A state line comes only after a command, so a command that changes nothing is sent until one matches.</summary>
		internal static JObject Poll(EmulatorProcess emu, Func<JObject, bool> predicate)
		{
			// Each round sends the command and waits one second for a matching state line. A
			// timeout before the deadline starts another round; one after it escapes, because the
			// filter is then false. That allows about 30 rounds.
			var until = DateTime.UtcNow + Wait;
			while (true)
			{
				emu.Send("Node 1 /Collapse");
				try
				{
					return emu.WaitForState(predicate, 1000);
				}
				catch (TimeoutException) when (DateTime.UtcNow < until)
				{
				}
			}
		}

		[Fact]
		public void NewArtNetNodeBuildsRdmnetDevicesWithinTheLicence()
		{
			using var emu = EmulatorProcess.Start();
			emu.Send("App /Start");
			// The third argument starts with a comma, so it adds randomName and incrementUniverse
			// to the command's arguments; the universes 1 to 4 are checked below.
			emu.Send(NewNode(Gateway, true, ",\"randomName\":true,\"incrementUniverse\":true"));
			emu.Send(NewNode(Device, true));
			emu.WaitForState(s => s["nodes"].Count() >= 2);
			// The wait below expects Expand to bring node 1's endPoints into the state.
			emu.Send("Node 1 /Expand");
			var state = emu.WaitForState(s => Node(s, 1)?["endPoints"] != null);

			var gateway = Node(state, 1);
			Assert.Equal(("RptGateway", "RDMNet", true), ((string)gateway["typeName"], (string)gateway["protocol"], (bool)gateway["connected"]));
			Assert.False(string.IsNullOrEmpty((string)gateway["short"]));
			Assert.Equal("default", (string)gateway["scope"]);
			var endpoints = gateway["endPoints"].ToArray();
			Assert.Equal(new[] { 1, 2, 3, 4 }, endpoints.Select(e => (int)e["id"]));
			Assert.Equal(new[] { 1, 2, 3, 4 }, endpoints.Select(e => (int)e["universe"]));
			Assert.All(endpoints, e => Assert.Equal("OUTPUT", (string)e["mode"]));
			// The Unlicensed Edition connects one node.
			Assert.Equal(("RptDevice", false), ((string)Node(state, 2)["typeName"], (bool)Node(state, 2)["connected"]));
		}

		[Fact]
		public void SetBrokerConnectionConnectsAndTheDefaultResponderAnswersEndpointZero()
		{
			using var broker = StartBroker();
			// Every message from the broker arrives as two TCP segments, the first ending inside the root PDU.
			broker.SplitMessages = true;
			using var emu = EmulatorProcess.Start();
			emu.Send("App /Start");
			emu.Send(NewNode(Device, true));
			emu.WaitForState(s => (bool?)Node(s, 1)?["connected"] == true);
			// Points device 1 at the broker's address and port; the broker is not advertised, so
			// this is the device's only way to find it.
			emu.Send(Command("SetBrokerConnection", $"\"device\":1,\"ipAddress\":\"{Peer.Address}\",\"port\":{broker.Port}"));

			var uid = Connected(broker, emu, out var connect);
			var entry = Assert.IsType<ClientEntryRptPdu>(connect.ClientEntry);
			Assert.Equal(("default", (ushort)1, (byte)QuataNex.Common.Protocols.E133.RPT.Constants.RPT_CLIENT_TYPE.DEVICE), (connect.Scope, connect.E133Version, entry.ClientTypeCode));
			// The device asked for a dynamic UID and took the one the broker gave.
			Assert.True(entry.Uid.IsDynamicRequest);
			Assert.False(uid.IsDynamicRequest);
			Assert.True(uid.IsDynamic);

			var info = Ask(broker, uid, 0, RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_INFO);
			Assert.Equal((uid, broker.Uid), (info.RptPdu.SourceRptUid, info.RptPdu.DestinationRptUid));
			var response = Responses(info).Single();
			Assert.Equal((uid, (ushort)RDM_PID.DEVICE_INFO), (response.SourceUID, response.ParameterId));
			Ack(response);

			// A SET is told to all controllers.
			var set = Ask(broker, uid, 0, RDM_COMMAND_CLASS.SET, RDM_PID.DEVICE_LABEL, null, Encoding.ASCII.GetBytes("Stage left"));
			Assert.Equal(E133Constants.RPT_ALL_CONTROLLERS, set.RptPdu.DestinationRptUid);
			Ack(Responses(set).Single());
			// Reading the label back shows that the SET changed the device.
			Assert.Equal("Stage left", Text(Ack(Responses(Ask(broker, uid, 0, RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_LABEL)).Single())));

			// The request names scope slot 1; the response repeats the 2-octet slot before a
			// 63-octet scope field, which is compared as text with "default".
			var scope = Ack(Responses(Ask(broker, uid, 0, RDM_COMMAND_CLASS.GET, RDM_PID.COMPONENT_SCOPE, null, Bytes((ushort)1))).Single());
			Assert.Equal("default", Text(scope.Skip(2).Take(63).ToArray()));

			// The endpoint list of a plain device is empty; an unknown endpoint is NACKed.
			Assert.Equal(4, Ack(Responses(Ask(broker, uid, 0, RDM_COMMAND_CLASS.GET, RDM_PID.ENDPOINT_LIST)).Single()).Length);
			// Endpoint 7 is sent as 2 octets; the plain device has no endpoints, so the NACK
			// reason is ENDPOINT_NUMBER_INVALID.
			Nack(Responses(Ask(broker, uid, 0, RDM_COMMAND_CLASS.GET, RDM_PID.ENDPOINT_RESPONDERS, null, Bytes((ushort)7))).Single(),
				RDM_COMMAND_CLASS.GET, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);
		}

		[Fact]
		public void RequestsToAnUnknownEndpointOrResponderGetAnRptStatus()
		{
			using var broker = StartBroker();
			using var emu = EmulatorProcess.Start();
			emu.Send("App /Start");
			emu.Send(NewNode(Gateway, true));
			emu.WaitForState(s => (bool?)Node(s, 1)?["connected"] == true);
			emu.Send(Command("SetBrokerConnection", $"\"device\":1,\"ipAddress\":\"{Peer.Address}\",\"port\":{broker.Port}"));
			var uid = Connected(broker, emu, out _);

			RptStatusPdu Status(ushort endpoint)
			{
				// Only the endpoint differs between calls; the responder UID 0x7FF0:00000042 is
				// the same in each, so the endpoint alone decides which status comes back.
				var sequence = broker.SendRequest(uid, endpoint, new RdmPacket(new RdmUid(0x7FF0, 0x00000042u), broker.Uid, 0, new RdmPayload(RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_INFO, new byte[0])));
				var reply = broker.WaitNotification(n => n.RptPdu.SequenceNumber == sequence, Wait);
				// The status names the device, echoes the requested endpoint and is addressed back
				// to the broker.
				Assert.Equal((uid, endpoint, broker.Uid), (reply.RptPdu.SourceRptUid, reply.RptPdu.SourceEndPoint, reply.RptPdu.DestinationRptUid));
				return Assert.IsType<RptStatusPdu>(reply.RptPdu.RptMessage);
			}

			// Endpoint 7 does not exist on the gateway; endpoint 1 does, but it has no such
			// responder.
			Assert.Equal(RPT_STATUS_VECTORS.UNKNOWN_ENDPOINT, Status(7).StatusCode);
			Assert.Equal(RPT_STATUS_VECTORS.UNKNOWN_RDM_UID, Status(1).StatusCode);
		}

		[Fact]
		public void WithoutStaticSettingTheDeviceFindsTheBrokerByDnsSdAndReconnectsAfterLosingIt()
		{
			// Advertised and never named by SetBrokerConnection, so the device can reach it only
			// by discovery.
			using var broker = StartBroker(advertise: true);
			var log = new StringBuilder();
			// The lock serialises appends to the StringBuilder, which is not thread-safe by
			// itself.
			broker.Log += line => { lock (log) log.AppendLine(line); };
			using var emu = EmulatorProcess.Start();
			emu.Send("App /Start");
			emu.Send(NewNode(Device, true));

			var uid = Connected(broker, emu, out _, log);

			// With nothing else to send, the device keeps the link with a NULL heartbeat after 15 s.
			Assert.True(SpinWait.SpinUntil(() => broker.NullsReceived > 0, Wait));

			// The broker says goodbye: the device goes back to finding a broker and connects again.
			broker.Disconnect(uid, BrokerConstants.DisconectReasons.Shutdown);
			// WaitConnect waits for a new CONNECT, so success means the device connected a second
			// time; the UID is read again from the broker rather than reused.
			Assert.True(broker.WaitConnect(Wait) != null, emu.Log + log);
			uid = broker.ConnectedClients.Single().Uid;

			// The link drops without a word: once 45 s pass with nothing received, the same.
			broker.Drop(uid);
			// 60 s rather than Wait: the 45 s of silence plus the time to find the broker and
			// connect again would not fit in 30 s.
			Assert.True(broker.WaitConnect(TimeSpan.FromSeconds(60)) != null, emu.Log + log);
			uid = broker.ConnectedClients.Single().Uid;
			// A request on the newest link shows that it carries RDM again and not just a CONNECT.
			Ack(Responses(Ask(broker, uid, 0, RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_INFO)).Single());
		}
	}
}
