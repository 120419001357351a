/*
 * Tracks one remote RDM responder reached through a port. It registers itself with
 * RdmRemoteProcessor and learns the device's info, supported parameters and sensors through a
 * tick-driven state machine. Each tick first advances the packet exchange, and the machine acts
 * only when the exchange's queue is empty and the port is unlocked. A Get state sends one request
 * and moves to its Process state, which reads the exchange's result on later ticks and either
 * advances or resends. After discovery the machine loops: poll queued messages, read the sensor
 * values, wait five seconds, then tick each PID's status. Replies arrive through RxRdm.
 */
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Ticks;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuataNex.Common.Protocols.E120
{
    public class RemoteRdmResponder : IRemoteRdmResponder, IRemoteRdmDevice, ITick
    {
        protected RdmPacketExchange PacketExchange;

        /// <summary>
        /// Stays true until the supported-parameter list is first read. While it is true, a
        /// device-info reply overwrites every field; after that, only fields that changed are
        /// assigned.
        /// </summary>
        public bool IsNewDevice { set; get; } = true;

        /// <summary>
        /// Holds one status object per PID the device reported. Entries are added but never
        /// removed, and each is ticked during ProcessPidStatus.
        /// </summary>
        public List<RemoteRdmPidStatus> PIDs { get; private set; } = new List<RemoteRdmPidStatus>();
        private List<IRemoteRdmSubDevice> subDevices = new List<IRemoteRdmSubDevice>();


        /// <summary>
        /// Indexes the PID whose status is being ticked and wraps to 0 once it passes the end of
        /// PIDs.
        /// </summary>
        private int PidPointer = 0;

        /// <summary>
        /// Sets the five-second pause between the end of a polling cycle and the next sweep over
        /// the PID statuses.
        /// </summary>
        protected TickTimer IdleTimer = TickTimer.NewTimerInSeconds(5);

        private byte _SensorCount;
        private RdmSensorStatus[] Sensors;

        #region State Machine Variables
        private UInt32 SM_SubDevice = 0;
        /// <summary>
        /// The definition pass and the value pass share this sensor index, and each pass resets it
        /// to 0 when it finishes, so the next pass starts at the first sensor.
        /// </summary>
        private UInt32 SM_Sensor = 0;

        protected enum States
        {
            NewResponder,
            GetDeviceInfo,
            ProcessDeviceInfo,
            GetDevicePIDs,
            ProcessDevicePIDs,
            GetSensorsDefinitions,
            ProcessSensorsDefinitions,
            PollQueuedMessage,
            ProcessQueuedMessages,
            GetSensors,
            ProcessSensors,
            ProcessPidStatus,
            Idle,
            IdleWait
        }
        protected States State = States.NewResponder;
        #endregion

        /// <summary>
        /// A null uid throws before anything is registered. The processor receives this instance
        /// only if it holds no responder with the same Uid; otherwise the object is still built but
        /// not registered.
        /// </summary>
        public RemoteRdmResponder(RdmUid uid, IRdmPort port)
        {

            this.Port = port;
            this.Uid = uid ??throw new ArgumentNullException();

            if (!RdmRemoteProcessor.HasResponder(Uid))
            {
                RdmRemoteProcessor.AddResponder(this);
            }
            this.IsOnline = true;
            PacketExchange = new RdmPacketExchange(this);
        }




        public RdmUid Uid { get; protected set; }
        public virtual bool IsOnline { get; protected set; }
        public ushort ProtocolVersion { get; private set; }
        public ushort DeviceModel { get; private set; }
        public ushort ProductCategory { get; private set; }
        public string ProductCategoryString { get { return Constants.GetProductCategoryString(ProductCategory); } }
        public UInt32 SoftwareVersion { get; private set; }
        public ushort DmxFootprint { get; private set; }
        public Byte DmxPersonality { get; private set; }
        public Byte DmxPersonalityCount { get; private set; }
        public ushort DmxStartAddress { get; private set; }

        public bool SupportsDmx { get { return true; } }

        /// <summary>
        /// Copies the PID numbers in the order they were discovered, and an empty list gives an
        /// empty array.
        /// </summary>
        public ushort[] GetAllSupportedPIDs()
        {
            var arr = new ushort[PIDs.Count];
            for (int i = 0; i < PIDs.Count; i++)
            {
                arr[i] = PIDs[i].PID;
            }
            return arr;
        }

        public RemoteRdmPidStatus[] GetAllSupportedPIDStatus()
        {
            return PIDs.ToArray();
        }

        #region Sub Devices

        /// <summary>
        /// A new accessor is built on each read. Indices above RDM_MAX_SUB_DEVICE throw; valid ones
        /// return the first sub-device with that index, or null when none matches.
        /// </summary>
        public IReadOnlyProperty<IRemoteRdmSubDevice> SubDevices
        {
            get
            {
                return new IReadOnlyProperty<IRemoteRdmSubDevice>(
                    (UInt32 index) =>
                    {
                        if (index > Constants.RDM_MAX_SUB_DEVICE)
                            throw new IndexOutOfRangeException("Max sub device is 512");
                        return subDevices.Where(s => s.SubDeviceIndex == index).FirstOrDefault();
                    },
                    (UInt32 index) =>
                    {
                        return index <= Constants.RDM_MAX_SUB_DEVICE;
                    });

            }
        }

        public ushort SubDeviceCount { get; protected set; }

        /// <summary>
        /// Goes through the same accessor, so an index beyond the maximum throws instead of
        /// returning null.
        /// </summary>
        public IRemoteRdmSubDevice GetSubDevice(ushort SubDeviceIndex)
        {
            return SubDevices[SubDeviceIndex];
        }



        #endregion


        /// <summary>
        /// Reports index 0 for the responder itself.
        /// </summary>
        public ushort SubDeviceIndex { get { return 0; } }

        #region Sensor Declarations



        public byte SensorCount
        {
            get { return _SensorCount; }


            // Every assignment discards the previous sensor objects along with their definitions
            // and values, and fills the array with blank ones numbered 0 to value-1. A count of 0
            // leaves an empty array.
            private set
            {
                _SensorCount = value;
                Sensors = new RdmSensorStatus[value];

                for (ushort i = 0; i < value; i++)
                {
                    Sensors[i] = new RdmSensorStatus((byte)i);
                }
            }
        }

        #endregion

        #region Network & port Details
        public IRdmPort Port { get; private set; }





        #endregion







        /// <summary>
        /// Returns a copy. Before the first device-info reply sets SensorCount, Sensors is null and
        /// an empty list is returned.
        /// </summary>
        public List<RdmSensorStatus> GetSensors()
        {
            return Sensors?.ToList() ?? new List<RdmSensorStatus>();
        }




        /// <summary>
        /// Equality and the hash code both depend on Uid alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as RemoteRdmResponder;

            if (item == null)
            {
                return false;
            }

            return item.Uid == this.Uid;
        }

        public override int GetHashCode()
        {
            return Uid.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("Remote Responder for {0}", this.Uid);
        }




        public Task<RdmMessageEventArgs> SendPacketAsync(RdmPacket Packet)
        {

            return PacketExchange.TransmitPacketAsync(Packet);

        }

        /// <summary>
        /// Wraps the payload in a packet built from this responder's Uid and the port's PortUid,
        /// the same way the state machine builds its own requests.
        /// </summary>
        public Task<RdmMessageEventArgs> SendPacketAsync(RdmPayload payload)
        {
            return SendPacketAsync(new RdmPacket(this.Uid, this.Port.PortUid, 0, payload));
        }

        /// <summary>
        /// Only RDM packets reach the exchange, and any other DMX packet is ignored.
        /// </summary>
        public void RxRdm(Protocols.E111.DmxPacket Packet)
        {
            var rdmPacket = Packet as RdmPacket;
            if (rdmPacket != null)
            {

                PacketExchange.ProcessReply(rdmPacket);
            }

        }




        public virtual void Tick(long tick)
        {
            // The exchange is ticked on every call, so it keeps running even while the state
            // machine is held below. Its result is what each Process state inspects.
            var result = PacketExchange.Tick(tick);


            // While the queue holds anything or the port is locked, State does not change, so at
            // most one request is in flight from this machine at a time.
            if (!PacketExchange.HasEmptyQueue)
                return;

            if (Port.IsLocked)
                return;

            switch (State)
            {
                case States.NewResponder:
                    State = States.GetDeviceInfo;
                    break;

                case States.GetDeviceInfo:
                    PacketExchange.TransmitPacketAsync(new RdmPacket(this.Uid, this.Port.PortUid, 0, new GET_DEVICE_INFO()));
                    State = States.ProcessDeviceInfo;
                    break;

                case States.ProcessDeviceInfo:

                    // A result that is still in progress leaves the state unchanged. Complete with
                    // a usable reply advances, while an unusable reply or an Error sends
                    // GET_DEVICE_INFO again.
                    if (result.MsgState == RdmMessageState.Complete)
                    {
                        if (ProcessDeviceInfoResponse(result))
                            State = States.GetDevicePIDs;
                        else
                            State = States.GetDeviceInfo;
                    }

                    else if (result.MsgState == RdmMessageState.Error)
                        State = States.GetDeviceInfo;

                    break;



                case States.GetDevicePIDs:
                    PacketExchange.TransmitPacketAsync(new RdmPacket(this.Uid, this.Port.PortUid, 0, new GET_SUPPORTED_PARAMETERS()));

                    State = States.ProcessDevicePIDs;
                    break;

                case States.ProcessDevicePIDs:
                    if (result.MsgState == RdmMessageState.Complete)
                    {
                        if (ProcessSupportedPIDsResponse(result))
                        {
                            // IsNewDevice is cleared only here, after both the device info and the
                            // PID list have been read.
                            IsNewDevice = false;
                            State = States.GetSensorsDefinitions;
                        }
                        //Process recieved parameters to populate PID List

                        else
                            State = States.GetDevicePIDs;
                    }
                    else if (result.MsgState == RdmMessageState.Error)
                        State = States.GetDevicePIDs;
                    break;




                case States.GetSensorsDefinitions:

                    // A device without sensors skips straight to polling queued messages.
                    if (SensorCount == 0)
                    {
                        State = States.PollQueuedMessage;
                        break;
                    }

                    // Example: with SensorCount 3, definitions for indices 0, 1 and 2 are
                    // requested in turn, and when SM_Sensor reaches 3 it resets and polling
                    // begins.
                    if (SensorCount > SM_Sensor)
                    {
                        PacketExchange.TransmitPacketAsync(new RdmPacket(this.Uid, this.Port.PortUid, 0, new GET_SENSOR_DEFINITION((byte)SM_Sensor)));
                        State = States.ProcessSensorsDefinitions;
                    }

                    else
                    {
                        SM_Sensor = 0;
                        State = States.PollQueuedMessage;
                    }

                    break;

                // On an unparseable reply the same index is requested again; a request that fails
                // with an error moves on to the next index.
                case States.ProcessSensorsDefinitions:
                    if (result.MsgState == RdmMessageState.Complete)
                    {

                        if (ProcessSensorDefinition(result))
                        {
                            State = States.GetSensorsDefinitions;
                            SM_Sensor++;
                        }
                        else
                            State = States.GetSensorsDefinitions;
                    }
                    else if (result.MsgState == RdmMessageState.Error)
                    {
                        SM_Sensor++;
                        State = States.GetSensorsDefinitions;
                    }

                    break;

                // Each poll asks only for advisory-level status messages.
                case States.PollQueuedMessage:
                    PacketExchange.TransmitPacketAsync(new RdmPacket(this.Uid, this.Port.PortUid, 0, new GET_QUEUED_MESSAGE(Constants.RDM_STATUS_TYPES.RDM_STATUS_ADVISORY)));
                    State = States.ProcessQueuedMessages;
                    break;

                case States.ProcessQueuedMessages:
                    // A handled reply moves on to the sensor values and an unhandled one polls
                    // again. An Error skips the sensors and goes straight to idle.
                    if (result.MsgState == RdmMessageState.Complete)
                    {
                        //Processing of Queue messages, poll for all messages...
                        if (ProcessQueuedMessages(result))
                        {
                            State = States.GetSensors;
                        }
                        else
                            State = States.PollQueuedMessage;
                    }
                    else if (result.MsgState == RdmMessageState.Error)
                        State = States.Idle;
                    break;



                case States.GetSensors:
                    if (SensorCount == 0)
                    {
                        State = States.Idle;
                        break;
                    }

                    if (SensorCount > SM_Sensor)
                    {
                        PacketExchange.TransmitPacketAsync(new RdmPacket(this.Uid, this.Port.PortUid, 0, new GET_SENSOR_VALUE((byte)SM_Sensor)));
                        State = States.ProcessSensors;
                    }

                    else
                    {
                        SM_Sensor = 0;
                        State = States.Idle;
                    }
                    break;

                // Unlike the definition pass, an Error here abandons the remaining sensors for
                // this cycle and starts the next cycle at index 0. An unparseable reply requests
                // the same index again.
                case States.ProcessSensors:
                    if (result.MsgState == RdmMessageState.Complete)
                    {
                        if (ProcessSeneor(result))
                        {
                            SM_Sensor++;
                            State = States.GetSensors;
                        }
                        else
                            State = States.GetSensors;
                    }

                    else if (result.MsgState == RdmMessageState.Error)
                    {
                        State = States.Idle;
                        SM_Sensor = 0;
                    }
                    break;


                case States.Idle:
                    // The timer starts from the current tick on entering Idle, and IdleWait moves
                    // on once five seconds have passed.
                    IdleTimer.Restart(tick);
                    State = States.IdleWait;
                    break;

                case States.IdleWait:
                    if (IdleTimer.HasElapsed(tick))
                    {
                        State = States.ProcessPidStatus;
                        IdleTimer.Restart();
                    }


                    break;

                case States.ProcessPidStatus:
                    // Each tick advances one PID's status, and the pointer moves only when that
                    // status reports idle, so a busy PID holds up the sweep. Example: with 3 PIDs
                    // the pointer goes 0, 1, 2, then at 3 it resets and polling resumes.
                    if (PidPointer >= PIDs.Count)
                    {
                        PidPointer = 0;
                        State = States.PollQueuedMessage;
                    }
                    else
                    {
                        PIDs[PidPointer].Tick(tick);
                        if (PIDs[PidPointer].IsIdle)
                        {
                            PidPointer++;
                        }
                    }
                    break;

                // Any state not listed restarts discovery from the beginning.
                default:
                    State = RemoteRdmResponder.States.NewResponder;
                    break;
            }

        }

        /// <summary>
        /// Returns true only when a Complete result contains a DEVICE_INFO reply, and the state
        /// machine treats false as a reason to resend the request.
        /// </summary>
        protected bool ProcessDeviceInfoResponse(RdmMessageEventArgs args)
        {
            if (args.MsgState == RdmMessageState.Complete)
            {

                GET_RESPONSE_DEVICE_INFO response = null;


                // With one packet, that packet's reply is used directly. With several, the first
                // packet whose reply is DEVICE_INFO is taken and the rest are ignored.
                if (args.Packets.Count() == 1)
                {
                    if (args.Packets.First().ResponsePacket != null)
                    {
                        var rdmPacket = args.Packets.First().ResponsePacket as RdmPacket;
                        if (rdmPacket != null)
                        {
                            var gDI = rdmPacket?.Payload as GET_RESPONSE_DEVICE_INFO;
                            if (gDI != null)
                                response = gDI;
                        }
                    }
                }
                else
                {
                    foreach (var item in args.Packets)
                    {
                        if (item.ResponsePacket != null)
                        {
                            var rdmPacket = item.ResponsePacket as RdmPacket;
                            if (rdmPacket != null)
                            {
                                var gDI = rdmPacket?.Payload as GET_RESPONSE_DEVICE_INFO;
                                if (gDI != null)
                                {
                                    response = gDI;
                                    break;
                                }
                            }
                        }
                    }
                }









                if (response != null)
                {
                    // A new device takes every field, including SensorCount, whose setter sizes
                    // the Sensors array for the definition pass.
                    if (IsNewDevice)
                    {
                        ProtocolVersion = response.ProtocolVersion;
                        DeviceModel = response.DeviceModel;
                        ProductCategory = response.ProductCategory;
                        SoftwareVersion = response.SoftwareVersion;
                        DmxFootprint = response.DMXFootprint;
                        DmxPersonality = response.DMXPersonality;
                        DmxPersonalityCount = response.DMXPersonalityCount;
                        DmxStartAddress = response.DMXStartAddress;
                        SubDeviceCount = response.SubDeviceCount;
                        SensorCount = response.SensorCount;

                    }
                    else
                    {
                        if (SoftwareVersion != response.SoftwareVersion)
                            SoftwareVersion = response.SoftwareVersion;
                        if (DmxFootprint != response.DMXFootprint || DmxPersonality != response.DMXPersonality || DmxPersonalityCount != response.DMXPersonalityCount || DmxStartAddress != response.DMXStartAddress)
                        {
                            DmxFootprint = response.DMXFootprint;
                            DmxPersonality = response.DMXPersonality;
                            DmxPersonalityCount = response.DMXPersonalityCount;
                            DmxStartAddress = response.DMXStartAddress;
                        }
                        if (SubDeviceCount != response.SubDeviceCount)
                            SubDeviceCount = response.SubDeviceCount;
                        // The count is compared first, so an unchanged value does not reset the
                        // sensor objects through the setter.
                        if (SensorCount != response.SensorCount)
                            SensorCount = response.SensorCount;
                    }

                    return true;
                }
                else return false;
            }
            else
            {
                // Any state other than Complete returns false, and no case here takes any action.
                switch (args.MsgState)
                {
                    case RdmMessageState.NotSent:
                        break;
                    case RdmMessageState.AdditonalTx:
                        break;
                    case RdmMessageState.WaitingForFirstReply:
                        break;
                    case RdmMessageState.RepliesReceived:
                        break;
                    case RdmMessageState.Complete:
                        break;
                    case RdmMessageState.Error:
                        break;
                    default:

                        break;
                }
                return false;
            }

        }

        /// <summary>
        /// Gathers the PID lists from every reply packet of the exchange, so a list split across
        /// several replies is collected whole.
        /// </summary>
        protected bool ProcessSupportedPIDsResponse(RdmMessageEventArgs args)
        {

            if (args.MsgState == RdmMessageState.Complete)
            {

                var responses = new Queue<GET_RESPONSE_SUPPORTED_PARAMETERS>();

                foreach (var item in args.Packets)
                {
                    if (item.ResponsePacket != null)
                    {
                        var rdmPacket = item.ResponsePacket as RdmPacket;
                        if (rdmPacket != null)
                        {
                            var gSP = rdmPacket?.Payload as GET_RESPONSE_SUPPORTED_PARAMETERS;
                            if (gSP != null)
                                responses.Enqueue(gSP);
                        }
                    }
                }



                if (responses.Count > 0)
                {

                    // The set removes duplicates across replies, and PIDs already tracked are
                    // skipped. Example: replies listing 10, 20 and 20, 30 give 10, 20 and 30, and
                    // if 20 is already tracked only 10 and 30 are added.
                    var PIDList = new HashSet<UInt16>();

                    foreach (var item in responses)
                    {
                        foreach (var pid in item.SupportedParamaters)
                        {
                            PIDList.Add(pid);
                        }
                    }

                    foreach (var PID in PIDList)
                    {
                        if (PIDs.Where(p => p.PID == PID).Count() == 0)
                            PIDs.Add(new RemoteRdmPidStatus(this, PID));
                    }

                    // Returns true when at least one reply parsed, even if that reply listed no
                    // PIDs.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                switch (args.MsgState)
                {
                    case RdmMessageState.NotSent:
                        break;
                    case RdmMessageState.AdditonalTx:
                        break;
                    case RdmMessageState.WaitingForFirstReply:
                        break;
                    case RdmMessageState.RepliesReceived:
                        break;
                    case RdmMessageState.Complete:
                        break;
                    case RdmMessageState.Error:
                        break;
                    default:

                        break;
                }
                return false;
            }

        }

        /// <summary>
        /// Only the first packet's reply is examined. A reply for a tracked PID is handed to that
        /// PID's status through ReplyFromQueuedMessage. A reply for an untracked PID is dropped but
        /// still counts as handled.
        /// </summary>
        protected bool ProcessQueuedMessages(RdmMessageEventArgs args)
        {
            if (args.MsgState == RdmMessageState.Complete)
            {

                var response = args.Packets.First().ResponsePacket as RdmPacket;
                if (response != null)
                {
                    var payload = response?.Payload;
                   
                    // A reply packet without a payload counts as unhandled, so the caller polls
                    // again.
                    if (payload == null)
                    {
                        //we still should have recieved the a standard reply to indicate if there were any messages left.
                        // Ignore the message since we couldn't find our one        
                        return false;
                    }
                    else
                    {

                        //Queue Should Be Empty
                        var ms = payload as GET_RESPONSE_STATUS_MESSAGES;
                        if (ms != null)
                        {
                            if (ms.StatusMessage.Count() > 0)
                            {
                                foreach (var m in ms.StatusMessage)
                                {
                                    var sMsg = (RdmStatusMessage)m;
                                }
                            }
                        }
                        else
                        {
                            //We need to pass this back to the PID manager.
                            var pid = PIDs.Where(p => p.PID == payload.PID).FirstOrDefault();
                            if (pid != null)
                                pid.ReplyFromQueuedMessage(payload);
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }


            }
            else
            {
                switch (args.MsgState)
                {
                    case RdmMessageState.NotSent:
                        break;
                    case RdmMessageState.AdditonalTx:
                        break;
                    case RdmMessageState.WaitingForFirstReply:
                        break;
                    case RdmMessageState.RepliesReceived:
                        break;
                    case RdmMessageState.Complete:
                        break;
                    case RdmMessageState.Error:
                        break;
                    default:

                        break;
                }
                return false;
            }



        }

        /// <summary>
        /// Scans every reply packet and keeps the last SENSOR_DEFINITION found. The sensor is
        /// chosen by the index inside the reply, not by SM_Sensor. An index outside Sensors gives
        /// false, so the caller requests the same index again. Example: with SensorCount 2, a reply
        /// naming index 5 is rejected.
        /// </summary>
        protected bool ProcessSensorDefinition(RdmMessageEventArgs args)
        {
            if (args.MsgState == RdmMessageState.Complete)
            {

                GET_RESPONSE_SENSOR_DEFINITION response = null;


                foreach (var item in args.Packets)
                {
                    if (item.ResponsePacket != null)
                    {
                        var rdmPacket = item.ResponsePacket as RdmPacket;
                        if (rdmPacket != null)
                        {
                            var gSD = rdmPacket?.Payload as GET_RESPONSE_SENSOR_DEFINITION;
                            if (gSD != null)
                            {
                                response = gSD;
                            }
                        }
                    }
                }




                if (response != null && Sensors != null && response.SensorIndex < Sensors.Length)
                {
                    //rdm 1.0a9
                    Sensors[response.SensorIndex].SetSensorDefinition(response.Type, response.Unit, response.Prefix, response.RangeMinValue, response.RangeMaxValue, response.NormalMinValue, response.NormalMaxValue, response.SupportValueRecording, response.Description);
                    return true;
                }
                else return false;
            }
            else
            {
                switch (args.MsgState)
                {
                    case RdmMessageState.NotSent:
                        break;
                    case RdmMessageState.AdditonalTx:
                        break;
                    case RdmMessageState.WaitingForFirstReply:
                        break;
                    case RdmMessageState.RepliesReceived:
                        break;
                    case RdmMessageState.Complete:
                        break;
                    case RdmMessageState.Error:
                        break;
                    default:

                        break;
                }
                return false;
            }

        }




        /// <summary>
        /// Applies the same scan and bounds rule as the definition handler. It stores the present,
        /// lowest, highest and recorded values into the sensor named by the reply.
        /// </summary>
        protected bool ProcessSeneor(RdmMessageEventArgs args)
        {
            if (args.MsgState == RdmMessageState.Complete)
            {

                GET_RESPONSE_SENSOR_VALUE response = null;


                foreach (var item in args.Packets)
                {
                    if (item.ResponsePacket != null)
                    {
                        var rdmPacket = item.ResponsePacket as RdmPacket;
                        if (rdmPacket != null)
                        {
                            var gSV = rdmPacket?.Payload as GET_RESPONSE_SENSOR_VALUE;
                            if (gSV != null)
                            {
                                response = gSV;
                            }
                        }
                    }
                }




                if (response != null && Sensors != null && response.SensorIndex < Sensors.Length)
                {
                    //rdm 1.0a9
                    Sensors[response.SensorIndex].SetSensorValue(response.Present,response.LowestDetected,response.HighestDetected,response.Recorded);
                    return true;
                }
                else return false;
            }
            else
            {
                switch (args.MsgState)
                {
                    case RdmMessageState.NotSent:
                        break;
                    case RdmMessageState.AdditonalTx:
                        break;
                    case RdmMessageState.WaitingForFirstReply:
                        break;
                    case RdmMessageState.RepliesReceived:
                        break;
                    case RdmMessageState.Complete:
                        break;
                    case RdmMessageState.Error:
                        break;
                    default:

                        break;
                }
                return false;
            }

        }
    }
}
