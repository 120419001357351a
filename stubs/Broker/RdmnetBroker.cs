// Stand-in RDMnet broker (ANSI E1.33 §6) for tests and manual runs; not part of the emulator.
// It accepts RPT clients on TCP, answers CONNECT (assigning dynamic UIDs), sends NULL heartbeats,
// routes RPT requests to devices by UID and hands notifications back to controllers and to its own
// controller side (SendRequest / WaitNotification). It is advertised by mDNS through
// Makaretu.Dns.Multicast as _<scope>._sub._rdmnet._tcp.local.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Makaretu.Dns;
using QuataNex.Common.Protocols;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E133.Broker;
using QuataNex.Common.Protocols.E133.RPT;
using BrokerConstants = QuataNex.Common.Protocols.E133.Broker.Constants;
using RptConstants = QuataNex.Common.Protocols.E133.RPT.Constants;

namespace QuataNex.Stubs.Broker
{
	public sealed class RdmnetBroker : IDisposable
	{
		private readonly TcpListener listener;
		private readonly List<Client> clients = new List<Client>();
		private readonly CancellationTokenSource stop = new CancellationTokenSource();
		private Timer heartbeat;
		private ServiceDiscovery discovery;
		private MulticastService mdns;
		private uint nextDynamicId = 1;
		private int sequence;

		public RdmnetBroker(IPAddress address, int port = 0, string scope = "default")
		{
			Address = address;
			Scope = scope;
			listener = new TcpListener(address, port);
		}

		public IPAddress Address { get; }
		public string Scope { get; }
		public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
		public Guid Cid { get; } = Guid.NewGuid();
		public RdmUid Uid { get; } = new RdmUid(0x7FF0, 0x0B0B0B0Bu);
		public TimeSpan HeartbeatInterval { get; set; } = TimeSpan.FromSeconds(10);

		/// <summary>Sends each message as two TCP segments, the first holding the 16-octet preamble and 4 more octets.</summary>
		public bool SplitMessages { get; set; }

		/// <summary>Every RPT notification and status a client sent.</summary>
		public BlockingCollection<RptPacket> Notifications { get; } = new BlockingCollection<RptPacket>();

		/// <summary>Every CONNECT received, in order.</summary>
		public BlockingCollection<ConnectPdu> Connects { get; } = new BlockingCollection<ConnectPdu>();

		public event Action<string> Log;

		private int nullsReceived;

		/// <summary>NULL heartbeats received from clients.</summary>
		public int NullsReceived => Volatile.Read(ref nullsReceived);

		public IReadOnlyList<ClientEntryRptPdu> ConnectedClients
		{
			get { lock (clients) return clients.Where(c => c.Entry != null).Select(c => c.Entry).ToList(); }
		}

		public void Start()
		{
			listener.Start();
			new Thread(AcceptLoop) { IsBackground = true, Name = "Broker accept" }.Start();
			heartbeat = new Timer(_ => SendToAll(new BrokerPacket(BrokerConstants.BROKER_VECTORS.NULL)), null, HeartbeatInterval, HeartbeatInterval);
			Log?.Invoke($"Broker {Uid} listening on {Address}:{Port}, scope {Scope}");
		}

		/// <summary>Announces the broker by DNS-SD: _rdmnet._tcp with the scope as sub-type.</summary>
		public void Advertise(string instanceName = "StandInBroker")
		{
			var profile = new ServiceProfile(instanceName, "_rdmnet._tcp", (ushort)Port, new[] { Address });
			profile.Subtypes.Add("_" + Scope);
			profile.AddProperty("TxtVers", "1");
			profile.AddProperty("E133Scope", Scope);
			profile.AddProperty("E133Vers", "1");
			profile.AddProperty("CID", Cid.ToString("N").ToUpperInvariant());
			profile.AddProperty("UID", Uid.ToString());
			profile.AddProperty("Model", "Stand-in Broker");
			profile.AddProperty("Manuf", "QuataNex");
			mdns = new MulticastService(nics => nics.Where(n => n.GetIPProperties().UnicastAddresses.Any(a => a.Address.Equals(Address))));
			discovery = new ServiceDiscovery(mdns);
			mdns.QueryReceived += (s, e) => Log?.Invoke($"mDNS query from {e.RemoteEndPoint}: {string.Join(", ", e.Message.Questions)}");
			mdns.Start();
			discovery.Advertise(profile);
		}

		/// <summary>Sends an RDM request to a device's endpoint as the broker's own controller; returns its sequence number.</summary>
		public uint SendRequest(RdmUid device, ushort endpoint, RdmPacket rdm)
		{
			var packet = new RptPacket(RptConstants.RPT_VECTORS.REQUEST);
			packet.Root.SenderCid = Cid;
			var pdu = packet.RptPdu;
			pdu.SourceRptUid = Uid;
			pdu.SourceEndPoint = RptConstants.NULL_ENDPOINT;
			pdu.DestinationRptUid = device;
			pdu.DestinationEndPoint = endpoint;
			pdu.SequenceNumber = (uint)Interlocked.Increment(ref sequence);
			((RptRequestPdu)pdu.RptMessage).Command.RdmData = rdm;
			Route(null, packet);
			return pdu.SequenceNumber;
		}

		public RptPacket WaitNotification(Func<RptPacket, bool> predicate, TimeSpan timeout)
		{
			var until = DateTime.UtcNow + timeout;
			while (Notifications.TryTake(out var packet, Max(until - DateTime.UtcNow)))
			{
				if (predicate(packet))
					return packet;
			}
			return null;
		}

		public ConnectPdu WaitConnect(TimeSpan timeout)
		{
			return Connects.TryTake(out var connect, timeout) ? connect : null;
		}

		/// <summary>Sends DISCONNECT to the client and closes its connection.</summary>
		public void Disconnect(RdmUid uid, BrokerConstants.DisconectReasons reason)
		{
			var packet = new BrokerPacket(BrokerConstants.BROKER_VECTORS.DISCONNECT);
			((DisconectPdu)packet.BrokerPdu).DisconectReason = (ushort)reason;
			foreach (var client in Find(uid))
			{
				client.Send(packet, Cid, SplitMessages);
				Forget(client);
			}
		}

		/// <summary>Closes the client's connection without a word, as a lost link.</summary>
		public void Drop(RdmUid uid)
		{
			foreach (var client in Find(uid))
				Forget(client);
		}

		private void Forget(Client client)
		{
			client.Close();
			lock (clients) clients.Remove(client);
		}

		public void Dispose()
		{
			stop.Cancel();
			heartbeat?.Dispose();
			discovery?.Dispose();
			mdns?.Dispose();
			listener.Stop();
			lock (clients)
			{
				foreach (var client in clients)
					client.Close();
				clients.Clear();
			}
		}

		private static TimeSpan Max(TimeSpan left) => left > TimeSpan.Zero ? left : TimeSpan.Zero;

		private List<Client> Find(RdmUid uid)
		{
			lock (clients) return clients.Where(c => c.Entry != null && c.Uid == uid).ToList();
		}

		private void SendToAll(AcnPacket packet)
		{
			List<Client> all;
			lock (clients) all = clients.Where(c => c.Entry != null).ToList();
			foreach (var client in all)
				client.Send(packet, Cid, SplitMessages);
		}

		private void AcceptLoop()
		{
			while (!stop.IsCancellationRequested)
			{
				TcpClient tcp;
				try
				{
					tcp = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				tcp.NoDelay = true;
				var client = new Client(tcp);
				lock (clients) clients.Add(client);
				Log?.Invoke($"TCP connection from {tcp.Client.RemoteEndPoint}");
				new Thread(() => ReceiveLoop(client)) { IsBackground = true, Name = "Broker client" }.Start();
			}
		}

		private void ReceiveLoop(Client client)
		{
			try
			{
				var stream = client.Tcp.GetStream();
				var header = new byte[16];
				while (!stop.IsCancellationRequested)
				{
					// This read waits with no time limit, so a client that falls silent is kept
					// until its connection fails; an E1.33 broker closes a connection once the
					// heartbeat timeout passes with nothing received.
					stream.ReadExactly(header, 0, 16);
					if (!AcnPacketIdentifier.IsAcnHeader(header))
						throw new InvalidDataException("No ACN packet identifier");
					int length = (header[12] << 24) | (header[13] << 16) | (header[14] << 8) | header[15];
					var message = new byte[16 + length];
					Buffer.BlockCopy(header, 0, message, 0, 16);
					stream.ReadExactly(message, 16, length);
					var packet = AcnPacket.ReadTcpPacket(new EthernetBinaryReader(message));
					if (packet is BrokerPacket broker)
						Handle(client, broker);
					else if (packet is RptPacket rpt)
						Route(client, rpt);
				}
			}
			catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException || e is InvalidDataException || e is SocketException || e is InvalidPacketException)
			{
				Log?.Invoke($"Client {client.Uid} gone: {e.Message}");
			}
			finally
			{
				client.Close();
				lock (clients) clients.Remove(client);
			}
		}

		private void Handle(Client client, BrokerPacket packet)
		{
			switch (packet.BrokerPdu)
			{
				case ConnectPdu connect:
					var reply = new BrokerPacket(BrokerConstants.BROKER_VECTORS.CONNECT_REPLY);
					var pdu = (ConnectReplyPdu)reply.BrokerPdu;
					pdu.BrokerUid = Uid;
					var entry = connect.ClientEntry as ClientEntryRptPdu;
					if (entry == null)
					{
						pdu.ConnectionCode = (ushort)BrokerConstants.ConnectionCodes.InvalidClientEntry;
						pdu.ClientUid = RdmUid.Empty;
					}
					else if (connect.Scope != Scope)
					{
						pdu.ConnectionCode = (ushort)BrokerConstants.ConnectionCodes.ScopeMismatch;
						pdu.ClientUid = entry.Uid;
					}
					else
					{
						// A static UID is accepted without checking whether another connected
						// client already holds it, whereas an E1.33 broker refuses a duplicate UID
						// with a connection code for that case.
						var uid = entry.Uid;
						if (uid.IsDynamicRequest)
						{
							lock (clients) uid = new RdmUid(uid.RawManufacturerCode, nextDynamicId++);
						}
						pdu.ConnectionCode = (ushort)BrokerConstants.ConnectionCodes.OK;
						pdu.ClientUid = uid;
						// Other clients are not told when a client joins or leaves here, whereas
						// an E1.33 broker sends client add and remove messages to connected
						// controllers.
						client.Entry = new ClientEntryRptPdu { Cid = entry.Cid, Uid = uid, ClientTypeCode = entry.ClientTypeCode, BindingCid = entry.BindingCid };
					}
					Log?.Invoke($"CONNECT scope '{connect.Scope}' from {entry?.Uid}: {pdu.GetConnectionCode}");
					client.Send(reply, Cid, SplitMessages);
					Connects.Add(connect);
					break;
				case DisconectPdu disconnect:
					Log?.Invoke($"Client {client.Uid} disconnects: {disconnect.GetDisconectReason}");
					client.Close();
					break;
				case NullPdu _:
					Interlocked.Increment(ref nullsReceived);
					break;
				default:
					if (packet.BrokerPdu.BrokerVector == BrokerConstants.BROKER_VECTORS.REQUEST_CLIENT_LIST)
					{
						var list = new BrokerPacket(BrokerConstants.BROKER_VECTORS.CONNECTED_CLIENT_LIST);
						((ConnectedClientListPdu)list.BrokerPdu).Entries.AddRange(ConnectedClients);
						client.Send(list, Cid, SplitMessages);
					}
					break;
			}
		}

		/// <summary>
		/// Requests go to the devices they name (or all devices); notifications and statuses go to the
		/// controllers they name (or all controllers) and to Notifications.
		/// </summary>
		private void Route(Client from, RptPacket packet)
		{
			var destination = packet.RptPdu.DestinationRptUid;
			bool request = packet.RptPdu.RptMessage is RptRequestPdu;
			List<Client> targets;
			lock (clients)
			{
				targets = clients.Where(c => c != from && c.Entry != null &&
					c.Entry.ClientTypeCode == (byte)(request ? RptConstants.RPT_CLIENT_TYPE.DEVICE : RptConstants.RPT_CLIENT_TYPE.CONTROLLER) &&
					(c.Uid == destination ||
					 (request && destination == QuataNex.Common.Protocols.E133.Constants.RPT_ALL_DEVICES) ||
					 (!request && (destination == QuataNex.Common.Protocols.E133.Constants.RPT_ALL_CONTROLLERS)))).ToList();
			}
			// A packet whose destination no connected client matches is dropped without a word in
			// this stub; an E1.33 broker answers the sender with an RPT status for an unknown UID.
			if (!request)
				Notifications.Add(packet);
			foreach (var client in targets)
				client.Send(packet, packet.Root.SenderCid, SplitMessages);
		}

		private sealed class Client
		{
			private readonly object writeLock = new object();

			public Client(TcpClient tcp)
			{
				Tcp = tcp;
			}

			public TcpClient Tcp { get; }
			public ClientEntryRptPdu Entry { get; set; }
			public RdmUid Uid => Entry?.Uid;

			public void Send(AcnPacket packet, Guid cid, bool split)
			{
				if (packet.Root.SenderCid == Guid.Empty)
					packet.Root.SenderCid = cid;
				var bytes = AcnPacket.WritePacketToArray(packet);
				try
				{
					lock (writeLock)
					{
						var stream = Tcp.GetStream();
						if (split)
						{
							stream.Write(bytes, 0, 20);
							stream.Flush();
							Thread.Sleep(100);
							stream.Write(bytes, 20, bytes.Length - 20);
						}
						else
						{
							stream.Write(bytes, 0, bytes.Length);
						}
					}
				}
				catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					Close();
				}
			}

			public void Close()
			{
				Tcp.Close();
			}
		}
	}
}
