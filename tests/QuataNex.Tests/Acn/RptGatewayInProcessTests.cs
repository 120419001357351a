/*
 * Tests a gateway and a dimmer pack responder built in the test process against a broker listening
 * on the peer address, and the reopening of a bare component connection. The first test connects
 * the gateway, attaches the responder to the gateway's endpoint 1 and waits until the broker sees
 * exactly one client. It then sends RDM requests through the broker using that client's UID: it
 * retries DEVICE_INFO until a notification arrives, reads ENDPOINT_RESPONDERS, and checks that a
 * paged ENDPOINT_LIST comes back as one notification. The second test opens a connection to a port
 * with nothing listening, then with a broker listening, and again after each close.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.LPE.Core.Protocols.E117;
using QuataNex.RdmEmulator.StandardResponders;
using QuataNex.Tests.Netstack;
using QuataNex.Stubs.Broker;
using QuataNex.Tests.Support;
using Xunit;
using static QuataNex.Common.Protocols.E120.Constants;
using static QuataNex.Tests.Acn.RdmnetWireTests;
using static QuataNex.Tests.Rdm.RdmController;

namespace QuataNex.Tests.Acn
{
	/// <summary>
	/// What lies behind the licence (responders on a gateway's endpoints, many endpoints), built with the
	/// program's own classes in the library started in the test process, with the stand-in broker on the peer.
	/// </summary>
	public class RptGatewayInProcessTests
	{
		[Fact]
		public void RequestsToAnEndpointReachItsRespondersAndLongAnswersComeInOneNotification()
		{
			// Reading these static members first makes sure the in-process library and the
			// emulator setup exist before any gateway or responder is created.
			_ = InProcessLibrary.TcpNode;
			_ = QuataNex.RdmEmulator.LibrarySetup.Instance;
			using var broker = StartBroker();
			var gateway = new RptGateway("Endpoint test gateway", 80);
			gateway.SetBrokerConfiguration(Peer.Address, (ushort)broker.Port);
			((IConnectable)gateway).Connect();
			var responder = new RdmDimmerPack();
			responder.GatewayPort = gateway.Endpoints[1];
			responder.Connect();

			Assert.NotNull(broker.WaitConnect(Wait));
			var uid = broker.ConnectedClients.Single().Uid;

			// Responders on an endpoint are known after the endpoint's background discovery; until then a request gets an RPT status.
			RptPacket info = null;
			// Each request waits up to two seconds for its notification; once Wait has passed the
			// loop stops with info still null, so the assertion below fails.
			var until = DateTime.UtcNow + Wait;
			while (info == null && DateTime.UtcNow < until)
			{
				var sequence = broker.SendRequest(uid, 1, new RdmPacket(responder.Uid, broker.Uid, 0, new RdmPayload(RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_INFO, new byte[0])));
				info = broker.WaitNotification(n => n.RptPdu.SequenceNumber == sequence && n.RptPdu.RptMessage is RptNotificationPdu, TimeSpan.FromSeconds(2));
			}
			Assert.NotNull(info);
			// The notification must come from the gateway's own UID and carry endpoint 1, the
			// endpoint the request was addressed to.
			Assert.Equal((uid, (ushort)1), (info.RptPdu.SourceRptUid, info.RptPdu.SourceEndPoint));
			var response = Responses(info).Single();
			Assert.Equal(responder.Uid, response.SourceUID);
			Ack(response);

			// The request parameter is endpoint 1 as a 16-bit value; the first responder UID is
			// read from bytes 6 to 11 of the ACK data.
			var responders = Ack(Responses(Ask(broker, uid, 0, RDM_COMMAND_CLASS.GET, RDM_PID.ENDPOINT_RESPONDERS, null, Bytes((ushort)1))).Single());
			Assert.Equal(responder.Uid, new RdmUid(responders.Skip(6).Take(6).ToArray()));

			// 80 endpoints do not fit one answer: ACK_OVERFLOW then ACK, gathered into one notification.
			var pages = Responses(Ask(broker, uid, 0, RDM_COMMAND_CLASS.GET, RDM_PID.ENDPOINT_LIST));
			Assert.Equal(new[] { RDM_RESPONSE_TYPE.ACK_OVERFLOW, RDM_RESPONSE_TYPE.ACK }, pages.Select(p => p.ResponseType));
			// The first four bytes of the ACK_OVERFLOW page are dropped before it is joined to the
			// final page, leaving three-byte records whose first two bytes are endpoint numbers,
			// expected to run from 1 to 80.
			var entries = Ack(pages[0], RDM_RESPONSE_TYPE.ACK_OVERFLOW).Skip(4).Concat(Ack(pages[1])).ToArray();
			Assert.Equal(Enumerable.Range(1, 80), Enumerable.Range(0, entries.Length / 3).Select(i => (int)UInt16(entries, i * 3)));

			((IConnectable)gateway).Disconnect();
		}

		[Fact]
		public void AConnectionThatFailedToOpenOrWasClosedOpensAgain()
		{
			// Starting a listener on port 0 and stopping it at once gives a port number with
			// nothing listening on it, so the first open attempt is expected to fail.
			var probe = new TcpListener(Peer.Address, 0);
			probe.Start();
			var port = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var connection = new VirtualAcnComponentConnection(Peer.Address, port, InProcessLibrary.TcpNode.NetworkStacks.First().TCPLayer, null);
			bool? Open()
			{
				bool? opened = null;
				// OpenAsync returns null while the attempt is pending; SpinUntil polls until it
				// gives true or false, and if Wait runs out first Open returns null.
				SpinWait.SpinUntil(() => (opened = connection.OpenAsync()) != null, Wait);
				return opened;
			}

			Assert.False(Open());
			using var broker = new RdmnetBroker(Peer.Address, port);
			broker.Start();
			Assert.True(Open());
			connection.Close();
			Assert.True(Open());
			connection.Close();
		}
	}
}
