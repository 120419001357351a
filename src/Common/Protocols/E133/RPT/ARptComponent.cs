/*
 * Drives an RDMnet client through a tick-based state machine: it finds a broker, opens a TCP
 * connection, sends a client CONNECT, waits for the reply, then keeps the session alive with
 * heartbeats. Tick does all the work. Each call first reads a waiting packet through
 * ProcessReceivedPacket (except in Closed) and then acts on State. Broker-level messages and RPT
 * requests at the null endpoint are handled here, and everything else goes to the subclass through
 * ComponentProcessReceivedPacket; subclasses also get ComponentConnectedTick on every connected
 * tick. Public methods such as SetBrokerConfiguration, DisconnectFromBroker and SetScope only
 * change State, connection or configuration, and the next Tick acts on that change. The broker
 * search tries a static IPv6 broker, then a static IPv4 broker, then DNS-SD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using log4net;
using Makaretu.Dns;
using Newtonsoft.Json;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E133;
using QuataNex.Common.Protocols.E133.Broker;
using QuataNex.Common.Protocols.E133.LLRP;
using static QuataNex.Common.Protocols.E133.LLRP.Constants;
using QuataNex.Common.Ticks;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.LPE.Core.Protocols.E117;
using QuataNex.RdmEmulator;

namespace QuataNex.Common.Protocols.E133.RPT
{
    /// <summary>
    /// An RPT Component is intended to be a device on an RDMnet network.
    /// Typically a RPT Component is either a controller or a device.
    /// </summary>
    public abstract class ARptComponent : RdmNetComponent, IRptComponent, ILlrpComponent, IManagedTick, ITick
    {

        /// <summary>
        /// Simple runner name, used by Automation Tasks.
        /// </summary>
        public const string RunnerName = "RDMNet";

        /// <summary>
        /// Connection to the broker.
        /// </summary>
        protected IAcnComponentConnection connection;
        /// <summary>
        /// State flags for the RPT Component
        /// </summary>
        private States State = States.Init;
        /// <summary>
        /// If we are attempting to connect to the broker, this will delay some seconds in-between each attempt.
        /// </summary>
        private TickTimer delayTimer;
        /// <summary>
        /// Discovery engine used to find brokers.
        /// </summary>
        protected DnsSDApplication DnsSDApp;

        /// <summary>
        /// The RPT search domain to use.
        /// </summary>
        public string SearchDomain { get; set; } = "local.";

        /// <summary>
        /// The default responder used to respect RDM requests from controllers on the network.
        /// </summary>
        public IDefaultResponder DefaultResponder { get; protected set; }
        /// <summary>
        /// The UID of this component.
        /// </summary>
        public RdmUid Uid
        {
            get
            {
                // Both the getter and the setter go through DefaultResponder, so the subclass must
                // assign DefaultResponder before Uid is used.
                return DefaultResponder.Uid;
            }
            set
            {
                // The setter goes through SetDynamicUid. It stores the broker-assigned UID after a
                // successful connect, and it also puts back the dynamic-request marker on Init and
                // after a DuplicateUid refusal.
                DefaultResponder.SetDynamicUid(value);
            }
        }
        /// <summary>
        /// Tick timer used to send heartbeat packets to the broker. Should always be shorter than the one used to receive them.
        /// </summary>
        private TickTimer HeartBeatTxTimer { get; } = new TickTimer(E133.Constants.E133_TCP_HEARTBEAT_INTERVAL, true);
        /// <summary>
        /// Tick timer used to detect loss of connection with the broker.
        /// </summary>
        private TickTimer HeartBeatRxTimer { get; } = new TickTimer(E133.Constants.E133_HEARTBEAT_TIMEOUT, true);
        /// <summary>
        /// The LLRP Device Target Type ID of component.
        /// </summary>
        public abstract LLRP_COMPONENT_TYPES LlrpType { get; }
        /// <summary>
        /// Enumeration value for the DNS-SD _tcp value that identifies the client, as well as the client type value sent in the ClientEntry PDU when connecting to the broker.
        /// </summary>
        public abstract Constants.RPT_CLIENT_TYPE RptType { get; }
        /// <summary>
        /// The LLRP Virtual Target.
        /// </summary>
        [JsonIgnore]
        public LlrpVirtualTarget LlrpTarget { get; protected set; }
        /// <summary>
        /// Connection state
        /// </summary>
        public bool IsConnectedToBroker { get { return State == States.ConnectedIdle; } }
        /// <summary>
        /// Subscpation CID, used in Subscribe, Unsubscribe and Getting the Binding list.
        /// </summary>
        public virtual Guid BindingCid { get { return Guid.Empty; } }

        /// <summary>
        /// Default constructor that support dynamic UID requests.
        /// </summary>
        public ARptComponent(RdmUid uid) : this("Unnamed RPT Component", uid) { }

        /// <summary>
        /// Overloaded constructor with no UInet
        /// </summary>
        public ARptComponent() : this("Unnamed RPT Component", RdmUid.DymanicUidRequest) { }
        /// <summary>
        /// Optional static configuration for an IPV4 broker.
        /// </summary>
        public StaticBrokerConfiguration IpV4StaticConfig { get; set; }
        /// <summary>
        /// Optional static configuration for an IPV6 broker.
        /// </summary>
        public StaticBrokerConfiguration IpV6StaticConfig { get; set; }
        /// <summary>
        /// The configuration currently in use.
        /// </summary>
        private StaticBrokerConfiguration ActiveBroker { get; set; }
        /// <summary>
        /// The broker we are connected to.
        /// </summary>
        public RdmUid BrokerUid { get; private set; } = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ARptComponent(string ComponetName, RdmUid uid) : base(ComponetName) { }

        /// <summary>
        /// Get a human readable message indicating which broker we are using, and which state we are in.
        /// </summary>
        public string GetBrokerStatus()
        {
            // Only components that are also virtual network devices have a network link to check;
            // any other component skips straight to the broker checks.
            IVirtualNetworkDevice? vDevice = this as IVirtualNetworkDevice;

            if (vDevice != null && !vDevice.IsConnected) { return "Not connected to a network."; }
            // Checks run in a fixed order: network link, live session, a DNS-SD broker (only when
            // neither static config exists), then the IPv4 config, then the IPv6 config.
            if (IsConnectedToBroker) { return string.Format("Connected to broker at {0}.", ActiveBroker); }
            if (IpV6StaticConfig == null && IpV4StaticConfig == null)
            {
                // ActiveBroker is only non-null here when FindBroker took it from DNS-SD, because
                // both static configs are null.
                if(ActiveBroker != null && ActiveBroker.IsValid())
                {
                    return string.Format("Attempting to connect to broker at {0} discovered via mDNS.", ActiveBroker);
                }
                return "No static broker configurations available. - Attempting to discover broker using mDNS.";
            }

            if (IpV4StaticConfig != null && IpV4StaticConfig.IsValid()) { return string.Format("Attempting to connect to broker at {0}.", IpV4StaticConfig); }
            if (IpV6StaticConfig != null && IpV6StaticConfig.IsValid()) { return string.Format("Attempting to connect to broker at {0}.", IpV6StaticConfig); }
            return "No static broker configurations available.";
        }

        /// <summary>
        /// Set the IP address of the broker that we need to connect to.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        public void SetBrokerConfiguration(IPAddress ipAddress, UInt16 port)
        {
            // Only IPv4 and IPv6 addresses are stored. Any other family leaves both configs
            // unchanged, but the session is still reset below.
            if(ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                IpV4StaticConfig = new StaticBrokerConfiguration() { IpAddress = ipAddress, Port = port };
            }
            else if(ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                IpV6StaticConfig = new StaticBrokerConfiguration() { IpAddress = ipAddress, Port = port };
            }

            // A live session is told to disconnect with UserReconfigure; otherwise the state goes
            // straight to Init. In both cases the next search uses the new address. Init does not
            // clear delayTimer, so a pending retry delay still applies.
            if (IsConnectedToBroker)
            {
                DisconnectFromBroker(Broker.Constants.DisconectReasons.UserReconfigure);
            }
            else
            {
                State = States.Init;
            }
        }

        /// <summary>
        /// Disconnect from the broker.
        /// </summary>
        /// <param name="reason"></param>
        public void DisconnectFromBroker(Broker.Constants.DisconectReasons reason)
        {
            // A DISCONNECT packet is only sent from ConnectedIdle. In every other state only the
            // state is reset, and the Init step later drops the connection reference.
            if (IsConnectedToBroker)
            {
                BrokerPacket packet = new BrokerPacket(Broker.Constants.BROKER_VECTORS.DISCONNECT);
                packet.Root.SenderCid = Cid;
                ((DisconectPdu)packet.BrokerPdu).DisconectReason = (ushort) reason;
                // The packet goes out before the close so that the broker receives the reason.
                SendMessageToBroker(packet);
                connection.Close();
                // On the next tick, Init clears ActiveBroker, BrokerUid and connection, and it
                // resets a dynamic UID before searching again.
                State = States.Init;
            }
            else
            {
                State = States.Init;
            }
        }
        /// <summary>
        /// Determine which broker to connect to. Uses a static address if configured, if not it checks mDNS.
        /// </summary>
        void FindBroker()
        {
            // This gate holds the search after a failure: 3 s after an empty search, or 10 s after
            // a failed connect or send.
            if (delayTimer != null && !delayTimer.HasElapsed())
            {
                return;
            }

            // A static config that is in the wrong address family for its slot, or that fails
            // IsValid, is discarded (set to null). It is not retried; the search moves on to the
            // next source.
            if (IpV6StaticConfig != null)
            {
                if (IpV6StaticConfig.IpAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 && IpV6StaticConfig.IsValid())
                {
                    ActiveBroker = IpV6StaticConfig;
                    State = States.ConnectToBroker;
                    return;
                }
                else
                {
                    IpV6StaticConfig = null;
                }
            }

            if (IpV4StaticConfig != null)
            {
                if (IpV4StaticConfig.IpAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && IpV4StaticConfig.IsValid())
                {
                    ActiveBroker = IpV4StaticConfig;
                    State = States.ConnectToBroker;
                    return;
                }
                else
                {
                    IpV4StaticConfig = null;
                }
            }

            // This is the DNS-SD fallback, used only when neither static config is usable.
            StaticBrokerConfiguration? config;
            if (GetBrokerViaDns(out config))
            {
                ActiveBroker = config;
                State = States.ConnectToBroker;
                return;
            }

            // When no broker is found, State stays FindBroker and the next attempt waits 3 s.
            delayTimer = TickTimer.NewTimerInSeconds(3);
        }

        /// <summary>
        /// Returns true with a config only when exactly one PTR record resolves to an SRV record,
        /// and the SRV target resolves through ResolveAAddress. Every other outcome returns false
        /// with config null.
        /// </summary>
        private bool GetBrokerViaDns(out StaticBrokerConfiguration? config)
        {
            config = null;


            // The query labels are built from the scope and the search domain. For scope "default"
            // and SearchDomain "local.", the labels are "_default", "_sub", "_rdmnet", "_tcp",
            // "local.".
            var ptrs = DnsSDApp.ResolveSinglePtr(new string[] { "_" + Scope, "_sub", "_rdmnet", "_tcp", SearchDomain });

            // Zero PTR records fail quietly. More than one cannot be told apart, so the cache is
            // cleared in the branch below.
            if (ptrs.Count == 1)
            {

                var service = DnsSDApp.ResolveSRV(ptrs.First().DomainName.ToCanonical().ToString());

                if (service != null)
                {
                    // The SRV target host name is resolved to an address, and the SRV port becomes
                    // the broker port.
                    var ip = DnsSDApp.ResolveAAddress(service.Target.ToCanonical().Labels.ToArray());

                    if (ip != null)
                    {
                        config = new StaticBrokerConfiguration()
                        {
                            IpAddress = ip,
                            Port = (ushort) service.Port
                        };

                        return true;
                    }
                }
            }
            else if (ptrs.Count > 1) {
                // Clearing the cache means the next search (3 s later through FindBroker) starts
                // from fresh records; this attempt still counts as a failure.
                Log.Warn("DNS Resolver returned more than one cached records for _" + Scope + "._sub._rdmnet._tcp.local. " +
                    "DNS cache will now be cleared.");
                //Delete the DNS-SD cache.
                DnsSDApp.ClearCache();

                return false;
            }

            return false;
        }

        /// <summary>
        /// Send a message to the broker. Will update the Tx heartbeat timer.
        /// </summary>
        /// <param name="acnPacket"></param>
        /// <returns>returns true if the packet was sent.</returns>
        public bool SendMessageToBroker(AcnPacket acnPacket)
        {
            // Without a live TCP link, nothing is sent, the Tx heartbeat timer is left alone, and
            // the method returns false.
            if (connection?.HasTcpConnection == true)
            {
                // The Tx timer restarts before every send. So any outgoing packet, not only a
                // heartbeat, postpones the next NULL heartbeat in ConnectedIdle.
                HeartBeatTxTimer.Restart();
                bool? success = connection?.SendPacket(acnPacket);
                if (success == null)
                {
                    Log.Error(new Exception(string.Format("Tried to send a message {0} to a non-existent connection.", acnPacket)));
                }
                else
                {
                    // A failed send with the TCP link gone sends the state machine back to Init
                    // and sets a 10 s delay. Init keeps delayTimer, so FindBroker waits out those
                    // 10 s. A failed send with the link still up only returns false.
                    if (success == false && connection.HasTcpConnection == false)
                    {
                        Log.Info("Lost connection to broker, will retry in 10 seconds.");
                        delayTimer = TickTimer.NewTimerInSeconds(10);
                        State = States.Init;
                    }
                }

                if (success == null) { return false; }
                return (bool)success;
            }

            return false;
        }

        /// <summary>
        /// Method send from the component implementation to begin connecting to the broker.
        /// </summary>
        /// <returns></returns>
        protected virtual bool SendClientBrokerConnect()
        {
            // Builds the CONNECT packet with the current Scope, the E1.33 version, SearchDomain,
            // zero connection flags and an RPT client entry.
            BrokerPacket packet = new BrokerPacket(Broker.Constants.BROKER_VECTORS.CONNECT);
            packet.Root.SenderCid = Cid;

            ConnectPdu pdu = ((ConnectPdu)packet.BrokerPdu);
            pdu.Scope = Scope;
            pdu.E133Version = E133.Constants.E133_VERSION;
            pdu.SearchDomain = SearchDomain;
            pdu.ConnectionFlags = 0;
            // A dynamic UID is sent as the dynamic-request marker so that the broker assigns one;
            // a static UID is sent as it is. The client type comes from RptType and the binding
            // CID from BindingCid, which is empty unless a subclass overrides it.
            ClientEntryRptPdu clientEntryPdu = new ClientEntryRptPdu()
            {
                Cid = Cid,
                Uid = Uid.IsDynamic ? RdmUid.DymanicUidRequest : Uid,

                ClientTypeCode = (byte)RptType,
                BindingCid = BindingCid
            };

            pdu.ClientEntry = clientEntryPdu;

            // Tick treats false as a failed connect and retries after 10 s.
            return SendMessageToBroker(packet);
        }

        /// <summary>
        /// Process the incomming packet if it exists. Returns true if it was processed.
        /// </summary>
        /// <returns></returns>
        protected bool ProcessReceivedPacket()
        {
            // Reads at most one packet per call. The result is null when there is no connection or
            // nothing has arrived.
            AcnPacket? packet = connection?.ReadAcnPacket();

            if (packet != null)
            {
                //Reset heartbeat timeout timer.
                HeartBeatRxTimer.Restart();
                if (packet is BrokerPacket)
                {
                    BrokerPacket broker = (BrokerPacket)packet;
                    if (broker.BrokerPdu is ConnectReplyPdu)
                    {
                        ConnectReplyPdu pdu = ((ConnectReplyPdu)broker.BrokerPdu);
                        // A connect reply is only acted on while waiting for it. In any other
                        // state it is logged and then passed on to ComponentProcessReceivedPacket.
                        if (State == States.WaitForBrokerConnectReply)
                        {
                            switch (pdu.GetConnectionCode)
                            {
                                // On success, the state machine enters ConnectedIdle and clears
                                // the reply timeout held in delayTimer. Otherwise a later
                                // FindBroker would wait on that stale timer after a disconnect.
                                case Broker.Constants.ConnectionCodes.OK:
                                    State = States.ConnectedIdle;
                                    // The connect-reply wait is over; it must not hold off the
                                    // next broker search.
                                    delayTimer = null;
                                    BrokerUid = pdu.BrokerUid;
                                    Log.Info(string.Format("Connected to broker {0} at IP: {1} Port: {2}.", BrokerUid, ActiveBroker.IpAddress, ActiveBroker.Port));
                                    
                                    // This is true only when the dynamic-request marker was sent
                                    // in CONNECT. The broker's assigned ClientUid is then stored
                                    // through SetDynamicUid.
                                    if (Uid.IsDynamicRequest)
                                    {
                                        Log.Info(string.Format("Default responder UID changed to {0}.", pdu.ClientUid));
                                        Uid = pdu.ClientUid;
                                    }
                                    return true;
                                // Every refusal sets Init. On its next tick, Init drops the
                                // connection reference and searches again without any extra delay.
                                case Broker.Constants.ConnectionCodes.ScopeMismatch:
                                    Log.Info("Broker refused connection because the scopes did not match.");
                                    State = States.Init;
                                    break;
                                case Broker.Constants.ConnectionCodes.CapacityExceeded:
                                    Log.Info("Broker refused connection because it's capacity has been exceeded.");
                                    State = States.Init;
                                    break;
                                // The UID is reset to the dynamic-request marker, so the next
                                // CONNECT asks the broker to assign a UID instead of repeating the
                                // one it rejected.
                                case Broker.Constants.ConnectionCodes.DuplicateUid:
                                    Log.Info("Broker refused connection because it already has this UID.");
                                    Uid = RdmUid.DymanicUidRequest;
                                    State = States.Init;
                                    break;
                                case Broker.Constants.ConnectionCodes.InvalidClientEntry:
                                    Log.Info("Broker refused connection because the client entry was invalid.");
                                    State = States.Init;
                                    break;
                                default:
                                    Log.Info("Broker refused connection because for an unknown reason.");
                                    State = States.Init;
                                    break;
                            }
                            return true;
                        }
                        else
                        {
                            Log.Info("Received a broker connection reply when we were not expecting it.");
                        }
                    }
                    else if (broker.BrokerPdu is DisconectPdu)
                    {
                        DisconectPdu pdu = ((DisconectPdu)broker.BrokerPdu);
                        Log.Info(string.Format("Disconnected from broker, reason: {0}", pdu.GetDisconectReason));
                        // ConnectionLost only lasts one tick: it passes to Init, which clears the
                        // session and searches again.
                        connection.Close();
                        State = States.ConnectionLost;
                        return true;
                    }
                    else if (broker.BrokerPdu is RedirectV4Pdu)
                    {
                        RedirectV4Pdu pdu = ((RedirectV4Pdu)broker.BrokerPdu);
                        Log.Info(string.Format("Redirecting to an new broker address IPv4: {0} Port: {1}.", pdu.IpAddress, pdu.TcpPort));
                        // The redirect replaces the static IPv4 config, so the next search
                        // connects to the new address. A valid static IPv6 config still takes
                        // priority over it.
                        IpV4StaticConfig = new StaticBrokerConfiguration() { IpAddress = pdu.IpAddress, Port = pdu.TcpPort };
                        connection.Close();
                        State = States.ConnectionLost;
                        return true;
                    }
                    else if (broker.BrokerPdu is RedirectV6Pdu)
                    {
                        RedirectV6Pdu pdu = ((RedirectV6Pdu)broker.BrokerPdu);
                        Log.Info(string.Format("Redirecting to an new broker address IPv6: {0} Port: {1}.", pdu.IpAddress, pdu.TcpPort));
                        // The redirect replaces the static IPv6 config, which FindBroker tries
                        // first on the next search.
                        IpV6StaticConfig = new StaticBrokerConfiguration() { IpAddress = pdu.IpAddress, Port = pdu.TcpPort };
                        connection.Close();
                        State = States.ConnectionLost;
                        return true;
                    }
                    else if (broker.BrokerPdu is NullPdu)
                    {
                        //Nothing to process.
                        return true;
                    }
                    else
                    {
                        // An unrecognised broker message is logged and then passed on to
                        // ComponentProcessReceivedPacket.
                        Log.Info(string.Format("Received a broker type message that could not be parsed."));
                    }
                }
                else if (packet is RptPacket) // Common to Device and Controllers.
                {
                    // The default responder answers only when the request is addressed to this
                    // UID, to all devices, or to all devices of this manufacturer, and only at the
                    // null endpoint. Anything else goes to the subclass.
                    RptPacket rptPacket = (RptPacket)packet;


                    //We must be polite, we were asked.
                    if (rptPacket.RptPdu.DestinationRptUid == Uid ||
                        rptPacket.RptPdu.DestinationRptUid.IsRptAllDevies() ||
                        rptPacket.RptPdu.DestinationRptUid.IsRptMidDevies(Uid.ManufacturerCode)
                        )
                    {

                        //Handle default responder messages only at endpoint 0.
                        if (rptPacket.RptPdu.DestinationEndPoint == Constants.NULL_ENDPOINT)
                        {
                            // Only requests are answered here; notifications and status messages
                            // at the null endpoint fall through to the subclass.
                            if (rptPacket.RptPdu.RptMessage is RptRequestPdu)
                            {
                                var command = (RptRequestPdu)rptPacket.RptPdu.RptMessage;
                                // A null response means no reply is sent, but the packet still
                                // counts as handled.
                                var response = DefaultResponder.ActionReceivedMessage(command.Command.RdmData);
                                if (response == null)
                                {
                                    // Do not respond.
                                    return true;
                                }

                                // An ACK or a NACK_REASON goes back as a notification holding that
                                // one response. Any other response type sends nothing, yet still
                                // returns true.
                                if (response.ResponseType == Common.Protocols.E120.Constants.RDM_RESPONSE_TYPE.ACK)
                                {
                                    SendMessageToBroker(RptResponseFactory.BuildNotification(rptPacket, this, response));
                                }
                                else if (response.ResponseType == Common.Protocols.E120.Constants.RDM_RESPONSE_TYPE.ACK_OVERFLOW)
                                {
                                    // For ACK_OVERFLOW, the same request is run through the
                                    // default responder again. Each response is collected until
                                    // one is not ACK_OVERFLOW or is null, and then all of them go
                                    // out in one notification. Example: OVERFLOW, OVERFLOW, ACK
                                    // gives a notification with three RDM packets. A null response
                                    // stops the loop, and the responses already collected are
                                    // still sent.
                                    List<RdmPacket> notification = new List<RdmPacket>();
                                    notification.Add(response);
                                    do
                                    {
                                        response = DefaultResponder.ActionReceivedMessage(command.Command.RdmData);

                                        if (response == null)
                                        {
                                            // DO not respond.
                                            break;
                                        }

                                        notification.Add(response);

                                    } while (response.ResponseType == Common.Protocols.E120.Constants.RDM_RESPONSE_TYPE.ACK_OVERFLOW);
                                    SendMessageToBroker(RptResponseFactory.BuildNotification(rptPacket, this, notification.ToArray()));
                                }
                                else if (response.ResponseType == Common.Protocols.E120.Constants.RDM_RESPONSE_TYPE.NACK_REASON)
                                {
                                    SendMessageToBroker(RptResponseFactory.BuildNotification(rptPacket, this, response));
                                }

                                return true;
                            }
                        }
                    }
                }

                // This receives every packet the code above did not consume: unexpected connect
                // replies, unrecognised broker messages, and RPT packets not meant for the default
                // responder.
                return ComponentProcessReceivedPacket(packet);
            }
            return false;
        }

        /// <summary>
        /// The process name.
        /// </summary>
        public string ProcessName { get { return ComponentName; } }
        /// <summary>
        /// The DNS cache.
        /// </summary>
        public string DnsCacheAsString { get { return DnsSDApp.PrintDnsCache(); } }

        /// <summary>
        /// Returns true if the component has stopped executing and has closed any network connections.
        /// </summary>
        public bool HasStopped { get { return false; } }

        /// <summary>
        /// Send the task a request to shutdown.
        /// </summary>
        public bool StopTask()
        {
            // When connected, the broker is told the reason is Shutdown. The call always reports
            // success.
            DisconnectFromBroker(Broker.Constants.DisconectReasons.Shutdown);
            return true;
        }

        /// <summary>
        /// Impletemnting ITick
        /// </summary>
        /// <param name="tick"></param>
        public virtual void Tick(long tick)
        {
            // Components without a virtual network skip the network check below.
            IVirtualNetworkDevice? vDevice = this as IVirtualNetworkDevice;

            // Packets are read before the state step, so a connect reply that arrives this tick is
            // already reflected in State when the switch below runs.
            if (State != States.Closed)
            {
                ProcessReceivedPacket();
            }

            // On a lost network link, the session is abandoned and the retry timer is forced to
            // expire. When the link returns, the search starts at once rather than after a
            // leftover delay.
            if (vDevice != null && !vDevice.IsConnected)
            {
                State = States.Init;
                connection = null;
                delayTimer?.ForceExpire();
                return;
            }

            switch (State)
            {
                case States.Init:
                    // Init clears all per-session data. A dynamic UID goes back to the request
                    // marker, so each new session gets a UID from the broker. Init leaves
                    // delayTimer alone, so a pending retry delay still gates FindBroker.
                    ActiveBroker = null;

                    if (Uid.IsDynamic) { Uid = RdmUid.DymanicUidRequest; }

                    BrokerUid = null;
                    connection = null;
                    State = States.FindBroker;
                    break;
                case States.FindBroker:
                    FindBroker();
                    break;
                case States.ConnectToBroker:
                    // A broker that is missing or no longer valid sends the state machine back to
                    // Init for a new search.
                    if (ActiveBroker == null)
                    {
                        State = States.Init;
                        break;
                    }

                    if (!ActiveBroker.IsValid())
                    {
                        ActiveBroker = null;
                        State = States.Init;
                        break;
                    }

                    // This is the 10 s retry delay after a failed open; the state stays
                    // ConnectToBroker with the same broker.
                    if (delayTimer != null && !delayTimer.HasElapsed())
                    {
                        break;
                    }

                    // The connection object is created once and reused across ticks while
                    // OpenAsync reports that it is still pending. It always uses the TCP layer of
                    // the virtual device's first network stack.
                    if(connection == null)
                    {
                        if (vDevice != null) {
                            connection = new VirtualAcnComponentConnection(ActiveBroker.IpAddress, ActiveBroker.Port, vDevice.NetworkStacks.First().TCPLayer, Log);
                            Log.Info(string.Format("Attempting to connect to broker at {0}:{1}", ActiveBroker.IpAddress, ActiveBroker.Port));
                        }
                        else
                        {
                            Log.Error("Attempted to open a network connection from an RPT component which does not have access to a network stack.");
                            // Without a network stack, the state stays ConnectToBroker and this
                            // error is logged on every tick.
                            break;
                        }
                    }

                    // There are three outcomes: null means still connecting, so the same
                    // connection is polled again next tick; true means opened; false means failed.
                    bool? connectSuccess = connection.OpenAsync();

                    if(connectSuccess == null)
                    {
                        break;
                    }

                    // Once the TCP link is up, CONNECT is sent. delayTimer is reused as the
                    // connect-reply timeout, set to the heartbeat timeout length, and the Rx timer
                    // restarts so that the wait starts fresh.
                    if(connectSuccess == true && connection.HasTcpConnection)
                    {
                        Log.Info("TCP connection established");
                        //Second TCP Connection is Established.
                        if (SendClientBrokerConnect())
                        {
                            //Hand on for ConnectReply
                            delayTimer = new TickTimer(E133.Constants.E133_HEARTBEAT_TIMEOUT, true);
                            HeartBeatRxTimer.Restart();
                            State = States.WaitForBrokerConnectReply;
                        }
                        else
                        {
                            // If sending CONNECT fails, the connection is dropped and the search
                            // restarts after 10 s, because FindBroker checks the same delayTimer.
                            delayTimer = TickTimer.NewTimerInSeconds(10);
                            Log.Info("Failed to connect to broker, will retry in 10 seconds");
                            State = States.FindBroker;
                            connection = null;
                        }
                    }
                    else if (connectSuccess == false)
                    {
                        // The state stays ConnectToBroker. After 10 s, a new connection object is
                        // created for the same ActiveBroker.
                        delayTimer = TickTimer.NewTimerInSeconds(10);
                        Log.Info("Failed to connect to broker, will retry in 10 seconds");
                        connection = null;
                    }
                    else if(connectSuccess == true && !connection.HasTcpConnection)
                    {
                        // Here the open reported success without a TCP link. The state machine
                        // falls back to Init with a 10 s delay, and Init drops the connection
                        // reference.
                        delayTimer = TickTimer.NewTimerInSeconds(10);
                        Log.Info("Failed to connect to broker, will retry in 10 seconds. This is the weird error where a connection accepts but doesn't stay open.");
                        State = States.Init;
                    }

                    break;
                case States.WaitForBrokerConnectReply:
                    // delayTimer holds the reply timeout set when CONNECT was sent. If it expires
                    // before a connect reply arrives, the connection is closed and the search
                    // restarts.
                    if (delayTimer.HasElapsed())
                    {
                        connection?.Close();
                        Log.Info("Did not receive connection confirmation in time.");
                        State = States.Init;
                    }

                    break;
                case States.ConnectedIdle:
                    // The subclass does its connected work before the heartbeat checks.
                    ComponentConnectedTick(tick);
                    // A NULL broker packet is sent only when nothing else has been sent for a full
                    // Tx interval, because every send restarts this timer.
                    if (HeartBeatTxTimer.HasElapsed())
                    {
                        BrokerPacket packet = new BrokerPacket(Broker.Constants.BROKER_VECTORS.NULL);
                        packet.Root.SenderCid = Cid;
                        SendMessageToBroker(packet);
                    }

                    // If no packet of any kind has arrived within the heartbeat timeout, the
                    // broker is treated as gone: the connection is closed and the search restarts.
                    if (HeartBeatRxTimer.HasElapsed(tick))
                    {
                        connection.Close();
                        State = States.Init;
                    }

                    break;
                case States.ConnectionLost:
                    State = States.Init;
                    break;
                // SetScope leads here. The session steps through CloseConnection, then Closed (a
                // tick in which no packets are read), then Init, and then a new search under the
                // new scope.
                case States.CloseConnection:
                    if (connection != null) { connection.Close(); }
                    State = States.Closed;
                    break;
                case States.Closed:
                    State = States.Init;
                    break;
            }
        }

        /// <summary>
        /// Subclasses return true when they handled the packet. Tick itself ignores the result of
        /// ProcessReceivedPacket.
        /// </summary>
        protected abstract bool ComponentProcessReceivedPacket(AcnPacket packet);
        protected abstract void ComponentConnectedTick(long tick);

        /// <summary>
        /// Change the scope, register only to this scope.
        /// </summary>
        public override void SetScope(string scope, bool setByLLRP = false, bool setByRPT = false)
        {
            // A null or empty scope is rejected before any state changes.
            if (scope == null)
            {
                throw new ArgumentNullException("Scope cannot be null.");
            }
            else if (scope.Length == 0)
            {
                throw new ArgumentException("Scope cannot be empty.");
            }

            // Setting the scope it already has does nothing, so the session is not restarted.
            if (Scope != scope)
            {
                Scope = scope;

                if (IsConnectedToBroker)
                {
                    BrokerPacket packet = new BrokerPacket(Broker.Constants.BROKER_VECTORS.DISCONNECT);
                    DisconectPdu disconnect = (DisconectPdu)packet.BrokerPdu;
                    // When both flags are set, the RPT reason wins over the LLRP reason; with
                    // neither flag set, the reason is UserReconfigure.
                    if (setByRPT)
                    {
                        disconnect.DisconectReason = (ushort)Broker.Constants.DisconectReasons.RptReconfigure;
                    }
                    else if (setByLLRP)
                    {
                        disconnect.DisconectReason = (ushort)Broker.Constants.DisconectReasons.LlrpReconfigure;
                    }
                    else
                    {
                        disconnect.DisconectReason = (ushort)Broker.Constants.DisconectReasons.UserReconfigure;
                    }

                    packet.Root.SenderCid = Cid;
                    SendMessageToBroker(packet);
                    // Both branches lead to CloseConnection. The session then restarts, and the
                    // next DNS-SD query and CONNECT use the new Scope.
                    State = States.CloseConnection;
                }
                else
                {
                    State = States.CloseConnection;
                }
            }
        }

        /// <summary>
        /// State Flags
        /// </summary>
        enum States
        {
            /// <summary>
            /// Default invalid state.
            /// </summary>
            Init,

            /// <summary>
            /// Wait for mDNS to run its course.
            /// </summary>
            FindBroker,
            /// <summary>
            /// Attempt to open a socket to the broker and begin the client connection.
            /// </summary>
            ConnectToBroker,
            /// <summary>
            /// Waiting for the broker to reply.
            /// </summary>
            WaitForBrokerConnectReply,
            /// <summary>
            /// Communication with the broker.
            /// </summary>
            ConnectedIdle,
            /// <summary>
            /// Something happened to cause the session to close.
            /// </summary>
            ConnectionLost,

            /// <summary>
            /// Cleanup this session.
            /// </summary>
            CloseConnection,
            /// <summary>
            /// End of life.
            /// </summary>
            Closed
        }
    }
}
