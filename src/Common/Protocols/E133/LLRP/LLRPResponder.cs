/*
 * Emulates an LLRP target on a virtual network stack: it listens on the LLRP UDP port, answers
 * probe requests and handles RDM commands through an attached LlrpResponder. packetReceived queues
 * incoming packets under a lock, and Tick drains the queue, so all parsing and replies happen on
 * the caller of Tick. Tick also joins the request multicast group on its first call and sends a
 * pending probe reply once its randomised timer allows. The target and responder reference each
 * other: the responder takes its UID, CID and connection state from the target, which reads them
 * from its ILlrpComponent, and shared data and storage checks go to that component's default
 * responder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Common.Ticks;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.PidHandlers;
using log4net;
using log4net.Core;

namespace QuataNex.Common.Protocols.E133.LLRP
{
    [RdmEmulator.VirtualRdmResponder("LLRP Default Responder", LicenceType.NONE, "", false)]
    public class LlrpResponder : ARdmResponder, IConnectable, ILlrpResponder, ICid
    {
        /// <summary>
        /// Target and NetworkDevice are stored before RunSetups, and base.Connect is called
        /// directly, bypassing this class's override, which would forward to Target and its
        /// component.
        /// </summary>
        public LlrpResponder(LlrpVirtualTarget target, IVirtualNetworkDevice networkDevice) : base(target.Uid)
        {
            Target = target;
            NetworkDevice = networkDevice;
            RunSetups();
            base.Connect();
        }

        public override RdmUid Uid 
        { 
            get 
            { 
                // Falls back to the UID held by the base class only when Target is not set;
                // otherwise the component's default responder UID wins, even after a set.
                return Target?.Uid ?? base.Uid;
            } 
            protected set 
            { 
                base.Uid = value;
            } 
        }
        public LlrpVirtualTarget Target { get; private set; }
        public IVirtualNetworkDevice NetworkDevice { get; }

        protected override void SetupDefaultPidHandlers()
        {
            // Registers the RDM parameter handlers this responder answers; the
            // network-configuration handlers are given NetworkDevice as well as this responder.
            PidHandlerStorage.AddPidHandler(new AHandler[] {
                new DeviceInfoHandler(this),
                new SupportedParametersHandler(this, 100, false),
                new SoftwareVersionHandler(this),
                new QueuedMessagesHandler(this),
                new ManufactuerLableHandler(this),
                new DeviceModelDescriptionHandler(this),
                new GetDeviceLabelHandler(this),
                new SetDeviceLabelHandler(this),
                new GetScopeHandler(this),
                new SetScopeHandler(this),
                new GetIdentifyHandler(this), 
                new SetIdentifyHandler(this),
                new GetListInterfacesHandler(this, NetworkDevice),
                new GetCurrentIPAddressHandler(this, NetworkDevice),
                new GetIPv4StaticAddressHandler(this, NetworkDevice),
                new SetIPv4StaticAddressHandler(this, NetworkDevice),
                new GetDHCPModeHandler(this, NetworkDevice),
                new GetDHCPModeHandler.SetDHCPModeHandler(this, NetworkDevice),
                new GetHardwareAddressHandler(this, NetworkDevice),
                new GetInterfaceLabelHandler(this, NetworkDevice),
                new SetApplyConfigurationHandler(this, NetworkDevice)
            });
        }
        /// <summary>
        /// Nothing is set up here; GetShardData and HasStorage below go to the component's default
        /// responder instead.
        /// </summary>
        protected override void SetupDefaultSharedStore()
        {

        }
        protected override void SetupPersonalities()
        {

        }
        /// <summary>
        /// Both delegate to Target.Component.DefaultResponder and, unlike IsConnected, do not guard
        /// against a null Target.
        /// </summary>
        public override T GetShardData<T>() => Target.Component.DefaultResponder.GetShardData<T>();
        protected override bool HasStorage(Type store) => Target.Component.DefaultResponder.HasStorage(store);
        /// <summary>
        /// Reports false when Target is missing; otherwise it gives the target's state, which is
        /// false unless the component implements IConnectable.
        /// </summary>
        public override bool IsConnected => Target?.IsConnected ?? false;
        public Guid Cid => Target.Cid;

        /// <summary>
        /// Connect and Disconnect forward to the target and do nothing when it is null.
        /// </summary>
        public override void Connect()
        {
            Target?.Connect();
        }
        public override void Disconnect()
        {
            Target?.Disconnect();
        }
    }

    public class LlrpVirtualTarget : ILlrpTargetEndPoint
    {
        protected ILog Log;
        protected IVirtualNetworkStack NetworkStack;

        public ILlrpComponent Component { get; set; }
        public IVirtualNetworkDevice NetworkDevice { get; }
        public Guid Cid => Component.Cid;
        public RdmUid Uid => Component.DefaultResponder.Uid;
        public Constants.LLRP_COMPONENT_TYPES ComponentType => Component.LlrpType;
        protected LlrpResponder llrpResponder;
        /// <summary>
        /// Holds the latest matching probe request awaiting a reply; SendPollReply clears it, and a
        /// newer matching request overwrites it.
        /// </summary>
        private LlrpPacket probeReqestPacket;
        /// <summary>
        /// Back-off timer started together with probeReqestPacket; Tick only checks it while a
        /// request is pending.
        /// </summary>
        private TickWindowTimer replyTimer;

        public LlrpResponder Responder => llrpResponder;

        public string Name => Component.ComponentName;

        /// <summary>
        /// Init lasts for one Tick, which joins the request multicast group; every later Tick runs
        /// in Idle.
        /// </summary>
        private enum States { Init, Idle }
        private States State;
        /// <summary>
        /// Filled by packetReceived and drained from Tick; Enqueue and Dequeue both hold
        /// packetLock.
        /// </summary>
        private Queue<ReceivedUdpPacket> packets;
        private object packetLock = new object();

        public LlrpVirtualTarget(ILlrpComponent component, IVirtualNetworkDevice networkDevice, IVirtualNetworkStack networkStack, ILog log)
        {
            Log = log;
            NetworkStack = networkStack;
            Component = component;
            NetworkDevice = networkDevice;
            packets = new Queue<ReceivedUdpPacket>();
            State = States.Init;
            // The responder is built after Component is set, because its UID and CID are read
            // through this target.
            llrpResponder = new LlrpResponder(this, NetworkDevice);
            // Registers packetReceived for the LLRP port; packets are only queued there and are
            // handled on a later Tick.
            NetworkStack.UDPLayer.StartListening(packetReceived, new ushort[] { Constants.LLRP_PORT });
            Log.Info($"LLPR Target has been constructed with UID: {Uid}");
        }

        private void SendPollReply()
        {
            // Returns when no probe is pending, so a second call for the same request sends
            // nothing.
            if (probeReqestPacket == null)
                return;

            // The pending request and timer are cleared first, so Tick stops treating the probe as
            // pending once this reply is built.
            var probePacket = probeReqestPacket;
            probeReqestPacket = null;
            replyTimer = null;

            LlrpPacket packet = new LlrpPacket(Constants.LLRP_VECTORS.PROBE_REPLY);
            packet.Root.SenderCid = Cid;
            // The reply is addressed to the requester's CID and echoes its transaction number.
            packet.LlrpPdu.DestinationCid = probePacket.Root.SenderCid;
            packet.LlrpPdu.TransactionNumber = probePacket.LlrpPdu.TransactionNumber;
            // The cast holds because LlrpPdu's constructor creates an LlrpProbeReplyPdu for
            // PROBE_REPLY.
            LlrpProbeReplyPdu reply = (LlrpProbeReplyPdu)packet.LlrpPdu.LlrpMessage;

            reply.ComponentType = (byte)ComponentType;
            reply.MAC = NetworkStack.MAC;
            reply.UID = Uid;

            TransmitPacket(packet);
            Log.Info($"{Name} has sent LLRP probe reply");
        }
        public string ComponentName => Component.ComponentName;
        PhysicalAddress ILlrpTargetEndPoint.Mac => NetworkStack.MAC;
        public void Tick(long tick)
        {
            switch (State)
            {
                // Joining the request multicast group is deferred to the first Tick rather than
                // done in the constructor.
                case States.Init:
                    NetworkStack.SubscribeToMulticastAddress(Constants.LLRP_MULTICAST_IPV4_ADDRESS_REQUEST);
                    State = States.Idle;
                    break;
                case States.Idle:
                    // replyTimer is only set together with probeReqestPacket, so the null check on
                    // the request also guards the timer access.
                    if (probeReqestPacket != null && replyTimer.InWindow())
                    {
                        SendPollReply();
                    }
                    break;
                default:
                    State = States.Init;
                    break;
            }
            while (packets.Count > 0) ProcessNewPackets();
        }

        /// <summary>
        /// Takes one packet from the queue under packetLock and handles it outside the lock, so
        /// packetReceived is not held up by parsing or RDM handling; Tick calls this in a loop
        /// until the queue is empty.
        /// </summary>
        private void ProcessNewPackets()
        {
            ReceivedUdpPacket udpPacket = null;
            lock (packetLock)
            {
                if (packets.Count > 0)
                {
                    udpPacket = packets.Dequeue();
                }
            }
            if (udpPacket == null)
                return;

            // Reuses a payload the stack has already parsed, and parses the raw UDP bytes only
            // when none is attached or it is not an LlrpPacket.
            LlrpPacket packet = udpPacket.ParsedPayload as LlrpPacket;
            if (packet == null)
            {
                packet = AcnPacket.ReadPacket(new EthernetBinaryReader(udpPacket.GetUdpPayloadData())) as LlrpPacket;
            }
            if (packet == null)
            {
                Log.Warn($"An packet that was not an LLRP packet was received and discarded by an LLRP target");
                return;
            }
            // Probe requests are handled regardless of destination CID, probe replies are ignored,
            // and RDM commands are handled only when addressed to this component's CID or to
            // LLRP_BROADCAST_CID.
            var probeRequest = packet.LlrpPdu.LlrpMessage as LlrpProbeRequestPdu;
            if (probeRequest != null)
            {
                ProcessProbeRequest(packet, probeRequest);
            }
            else if (packet.LlrpPdu.LlrpMessage is LlrpProbeReplyPdu reply)
            {
            }
            else if (packet.LlrpPdu.LlrpMessage is RptCommandPdu rptCommand)
            {
                if (packet.LlrpPdu.DestinationCid != Cid && packet.LlrpPdu.DestinationCid != Constants.LLRP_BROADCAST_CID)
                    return;

                ProcessRdmCommand(packet, rptCommand);
            }
        }
        private void packetReceived(ReceivedUdpPacket udpPacket)
        {
            // Drops anything not sent to the LLRP port before it reaches the queue.
            if (udpPacket.dstPort != Constants.LLRP_PORT)
                return;

            lock (packetLock)
            {
                packets.Enqueue(udpPacket);
            }
        }

        /// <summary>
        /// Decides whether to answer a probe but sends nothing itself; it only records the request
        /// and starts the timer for Tick. Filter bit 0x1 silences RPT controllers and devices
        /// already connected to a broker, and bit 0x2 silences everything except brokers; for
        /// example, an RPT device given Filter 0x2 returns at once, while a broker passes both
        /// bits.
        /// </summary>
        public void ProcessProbeRequest(LlrpPacket packet, LlrpProbeRequestPdu probeRequest)
        {
            if((probeRequest.Filter & 0x1) == 0x1)
            {
                if(ComponentType == Constants.LLRP_COMPONENT_TYPES.RPT_CONTROLLER || ComponentType == Constants.LLRP_COMPONENT_TYPES.RPT_DEVICE)
                {
                    if (Component.IsConnectedToBroker)
                        return;
                }
            }
            if((probeRequest.Filter & 0x2) == 0x2)
            {
                if (ComponentType != Constants.LLRP_COMPONENT_TYPES.BROKER)
                    return;
            }
            // The UID must lie in the inclusive range from LowerUID to UpperUID and must not be in
            // KnownUIDs; a newer matching request replaces a pending one and restarts the timer.
            if(probeRequest.LowerUID <= Uid && probeRequest.UpperUID >= Uid && !probeRequest.KnownUIDs.Contains(Uid))
            {
                probeReqestPacket = packet;
                // Uses 0 and LLRP_MAX_BACKOFF_MILISECONDS (1500 ms) as the bounds of the
                // randomised window and passes LLRP_TIMEOUT_MILISECONDS (2000 ms).
                replyTimer = TickWindowTimer.RandomTimerMiliSeconds(0, Constants.LLRP_MAX_BACKOFF_MILISECONDS, Constants.LLRP_TIMEOUT_MILISECONDS);
            }
        }
        public void ProcessRdmCommand(LlrpPacket packet, RptCommandPdu rptCommand)
        {
            // The responder acts on the raw RDM bytes; a null result means no response is sent.
            var response = llrpResponder.ActionReceivedMessage(rptCommand.RdmData);
            if (response == null)
                return;

            // The response reuses the RDM_CMD vector, goes back to the sender's CID and echoes the
            // command's transaction number; the cast below relies on LlrpPdu creating an
            // RptCommandPdu for RDM_CMD.
            LlrpPacket resPacket = new LlrpPacket(Constants.LLRP_VECTORS.RDM_CMD);
            resPacket.Root.SenderCid = Cid;
            resPacket.LlrpPdu.DestinationCid = packet.Root.SenderCid;
            resPacket.LlrpPdu.TransactionNumber = packet.LlrpPdu.TransactionNumber;
            ((RptCommandPdu)resPacket.LlrpPdu.LlrpMessage).RdmData = response;
            TransmitPacket(resPacket);

            Log.Info($"LLRP Target Sent an RDM response {resPacket.ToString()}");
        }
        /// <summary>
        /// Probe replies and RDM responses alike are sent from and to the LLRP port, addressed to
        /// the response multicast group with the broadcast MAC from Ethernet.Helper, and are handed
        /// to NetworkProcessor's transmit queue rather than sent here.
        /// </summary>
        protected void TransmitPacket(LlrpPacket packet)
        {
            TransmitUdpPacket udpPacket = new TransmitUdpPacket
            {
                SrcMac = NetworkStack.MAC,
                DstMac = Ethernet.Helper.BroadcastMac,
                SrcIP = NetworkStack.IPv4Address,
                DstIP = Constants.LLRP_MULTICAST_IPV4_ADDRESS_RESPONSE,
                SrcPort = Constants.LLRP_PORT,
                DstPort = Constants.LLRP_PORT,
                Payload = AcnPacket.WritePacketToArray(packet)
            };
            NetworkProcessor.QueueTransmitPacket(udpPacket);
        }
        /// <summary>
        /// Connection state and Connect/Disconnect apply only when the component implements
        /// IConnectable; otherwise IsConnected is false and the calls do nothing.
        /// </summary>
        public bool IsConnected => Component is IConnectable con && con.IsConnected;
        public void Connect()
        {
            if (Component is IConnectable con)
                con.Connect();
        }
        public void Disconnect()
        {
            if (Component is IConnectable con)
                con.Disconnect();
        }
    }
}
