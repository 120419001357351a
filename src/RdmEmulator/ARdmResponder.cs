using Newtonsoft.Json;
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Ticks;
using QuataNex.Common.UI;
using QuataNex.RdmEmulator.PidHandlers;
using QuataNex.RdmEmulator.QueuedMessages;
using QuataNex.RdmEmulator.Sensors;
using QuataNex.RdmEmulator.StorageTypes;
using QuataNex.RdmEmulator.SubDevices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace QuataNex.RdmEmulator
{
    [JsonConverter(typeof(JsonRdmResponderConverter))]
    public abstract class ARdmResponder :
        IEmulatedRdmDevice,
        ITick,
        IPacketCounters,
        IEmulatedSubDevice,
        IConnectable,
        IJsonCollapsable
    {
        #region Construction

        /// <summary>
        /// Order matters here. Uid must be set before RegisterWithManager, which may replace it
        /// with a fresh UID of the same manufacturer until one is free. The counters are then keyed
        /// by the index that registration returns.
        /// </summary>
        public ARdmResponder(RdmUid uid)
        {
            Uid = uid;
            PidHandlerStorage = new PidHandlerStorage(this);
            DeviceIndex = RegisterWithManager();
            Counters = new RdmCounters(DeviceIndex);
            Log = Logging.CreateNewEmulatedDeviceLog("RDM", uid.DisplayString, string.Format("RDM\\{0} {1}", uid.SafeString, DeviceIndex));
            // Log is assigned above, so the personality storage gets the device log.
            personalityStorage = new DmxPersonalityStorage(Log);
            queuedMessageStack = new QueuedMessageStack(this);
            SubDevices = new SubDeviceStorage(this);
            RootSensorStorage = new SensorStorage(this, true);
            SubDeviceSensorStorage = new SensorStorage(this, false);
            Log.Info("*******************************************");
            Log.Info("RDM responder initialised UID " + uid.DisplayString);
        }

        /// <summary>
        /// Runs the setup steps for shared storage, personalities, PID handlers, sub devices and sensors.
        /// </summary>
        protected virtual void RunSetups()
        {
            // The shared stores are created first so that personalities, handlers and sub-devices
            // can find their data. The sub-device supported-PID list is built before sensors are
            // set up, and the root list is built last so it reflects every handler.
            SetupDefaultSharedStore();
            SetupPersonalities();
            SetupDefaultPidHandlers();
            SetupSubDevices();
            SubDevices.PidHandlerStorage.BuildSupportedPidsList(true);
            SetupSensors();
            PidHandlerStorage.BuildSupportedPidsList(false);
        }

        private int RegisterWithManager()
        {
            // Keeps generating new UIDs for the same manufacturer until the manager reports one as
            // free, so two emulated devices never share a UID.
            while (!EmulatedRdmManager.IsUidAvailable(Uid))
            {
                Uid = new RdmUid(Uid.ManufacturerCode, true);
            }
            return EmulatedRdmManager.RegisterNewDevice(this);
        }

        #endregion

        #region Properties and Fields

        public log4net.ILog Log { get; }

        /// <summary>
        /// Indicates if the device is currently online or not.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsOnline { get; private set;  }

        /// <summary>
        /// The offset from the list of devices stored by EmulatedRdmManager.Devices instance. This is
        /// regsitered automatically in the constructor.
        /// </summary>
        public int DeviceIndex { get; private set; }

        /// <summary>
        /// Returns a reference to itself in this case
        /// </summary>
        public virtual IEmulatedRdmDevice RootDevice { get { return this; } }

        /// <summary>
        /// Returns 0 for the root device.
        /// </summary>
        public virtual ushort SubDeviceIndex { get { return 0; } }

        /// <summary>
        /// The full UID of this device.
        /// </summary>
        public virtual RdmUid Uid { get; protected set; }

        /// <summary>
        /// The major protocol version. It's unlikely you'll ever need to change this.
        /// </summary>
        public byte MajorProtocolVersion { get { return 1; } }

        /// <summary>
        /// The minor protocol version. It's unlikely you'll ever need to change this.
        /// </summary>
        public byte MinorProtocolVersion { get { return 0; } }

        /// <summary>
        /// Returns this device's label.
        /// </summary>
        public string Label
        {
            get
            {
                // Falls back to "Not Labelled" when the device info store is missing or holds no
                // label.
                var store = GetShardData<DeviceInfoStore>();
                if (store == null)
                    return "Not Labelled";

                if (store.DeviceLabel.Get() == null)
                    return "Not Labelled";

                return store.DeviceLabel.Get();
            }
            set
            {
                // Setting the label does nothing when no DeviceInfoStore is registered.
                GetShardData<DeviceInfoStore>()?.DeviceLabel?.Set(value, true);
            }
        }

        public string ModelLabel
        {
            get
            {
                var store = GetShardData<DeviceInfoStore>();
                if (store == null)
                    return "Not Labelled";

                if (store.DeviceModelDescription.Get() == null)
                    return "Not Labelled";

                return store.DeviceModelDescription.Get();
            }
        }

        /// <summary>
        /// Returns the associated port this responder is attached to. Will be null if not
        /// assigned.
        /// </summary>
        public IVirtualRdmGatewayPort GatewayPort { get; set; }

        /// <summary>
        /// Returns the number of currently instanced sub devices associated with this responder.
        /// Will be 0 for most responders.
        /// </summary>
        public ushort SubDeviceCount { get { return SubDevices.Count; } }

        /// <summary>
        /// Returns the container which stores the list of sub devices associated
        /// with this responder. 
        /// 
        /// Important!
        /// 
        /// Descendants should not use this to change the contents of this storage
        /// beyond calling SubDevices.SetupDefaultsSubDevice. It is considered part
        /// of the emulator subsystem and information should only be accessed
        /// through here.
        /// </summary>
        SubDeviceStorage IEmulatedRdmDevice.SubDevices { get { return SubDevices; }  }

        /// <summary>
        /// A property which provides access to the list of sub-device instances. This is provided
        /// here as root devices can support many instances of sub-devices and allowing to provide
        /// bespoke sub-devices.
        /// </summary>
        protected SubDeviceStorage SubDevices;

        /// <summary>
        /// Does the work of creating instances of sub-devices. This is called after the constructor.
        /// </summary>
        protected virtual void SetupSubDevices() { }

        public SensorStorage SubDeviceSensors { get { return SubDeviceSensorStorage; } }

        public byte SensorCount
        {
            get
            {
                // The root device reads from the root sensor storage. A sub-device override of
                // SubDeviceIndex reads from the storage shared by all sub-devices.
                if(SubDeviceIndex == 0)
                {
                    return RootSensorStorage.Count;
                } else
                {
                    return SubDeviceSensorStorage.Count;
                }
            }
        }

        /// <summary>
        /// Returns the sensor storage of the root device or of the sub devices.
        /// </summary>
        SensorStorage IEmulatedSubDevice.Sensors
        {
            get
            {
                if (SubDeviceIndex == 0)
                {
                    return RootSensorStorage;
                } else
                {
                    return SubDeviceSensorStorage;
                }
            }
        }

        /// <summary>
        /// Used by descendants to create the correct sensors. Note that this should
        /// not be called outside of the constructor of a ARdmResponder instance.
        /// </summary>
        protected virtual void SetupSensors() { }

        /// <summary>
        /// This throws KeyNotFoundException when no value is stored for sensorIndex.
        /// </summary>
        public RdmSensorValue GetSensorValue(byte sensorIndex) {
            return SensorValues[sensorIndex];
        }

        protected SensorStorage RootSensorStorage;
        protected SensorStorage SubDeviceSensorStorage;

        #endregion

        #region Settings

        /// <summary>
        /// Returns the shared store of the given type, or null if none is registered.
        /// </summary>
        /// <returns></returns>
        public virtual T GetShardData<T>() where T : ASharedStore
        {
            // Stores are looked up by their exact runtime type, so a store registered as a derived
            // type is not found through its base type.
            if (Storage.ContainsKey(typeof(T)))
            {
                return (T)Storage[typeof(T)];
            }
            return default(T);
        }

        public T GetShardData<T>(ushort subDeviceIndex) where T : ASharedStore
        {
            if (subDeviceIndex == 0)
            {
                return GetShardData<T>();
            }
            else
            {
                // Indexing SubDevices directly means an index beyond the sub-device count is not
                // checked here.
                return SubDevices[subDeviceIndex].GetShardData<T>();
            }
        }

        #endregion

        #region Factory Settings

        /// <summary>
        /// Resets the device to factory defaults
        /// </summary>
        public void FactoryRestore()
        {
            // Resets the root stores first, then each sub-device. The result of
            // IsUsingFactorySettings depends on both.
            Storage.Values.ToList().ForEach(s => s.ResetToFactoryDefaults());
            foreach (var subDevice in SubDevices)
            {
                subDevice.FactoryRestore();
            }
        }

        /// <summary>
        /// Returns if the responder is using exclusively factory default settings.
        /// </summary>
        /// <returns></returns>
        public bool IsUsingFactorySettings()
        {
            foreach (var s in Storage.Values.ToList())
            {
                if (!s.IsUsingFactoryDefaults())
                {
                    return false;
                }
            }

            foreach (var subDevice in SubDevices)
            {
                if (!subDevice.IsUsingFactorySettings())
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Data Storage

        private Dictionary<Type, ASharedStore> Storage = new Dictionary<Type, ASharedStore>();

        /// <summary>
        /// Only one store is allowed per concrete type. A second store of the same type is logged
        /// and refused with false.
        /// </summary>
        internal bool SetSharedStorage(ASharedStore data)
        {
            if (Storage.ContainsKey(data.GetType()))
            {
                Log.Error("Can not add multiple storage items for a singe type");
                return false;
            }

            Storage.Add(data.GetType(), data);

            return true;
        }

        bool IEmulatedSubDevice.HasStorage(Type store) {
            return HasStorage(store);
        }

        /// <summary>
        /// Answers for the stores GetShardData reads, so a responder that reads another device's
        /// stores overrides both.
        /// </summary>
        protected virtual bool HasStorage(Type store) {
            return Storage.ContainsKey(store);
        }

        public Dictionary<byte, RdmSensorValue> SensorValues { get; } = new Dictionary<byte, RdmSensorValue>();

        #endregion

        #region PIDs

        protected PidHandlerStorage PidHandlerStorage { get; }

        ushort[] IEmulatedSubDevice.SupportedPids(bool IncludeRequiredPids = false) {
            return PidHandlerStorage.SupportedPids(IncludeRequiredPids);
        }

        #endregion

        #region Counters

        /// <summary>
        /// The PID which last triggered an ACK overflow.
        /// </summary>
        public ushort AckOverflowPid { get; private set; }

        public int AckOverflowCounter { get; private set; }

        public RdmCounters Counters { get; }


        #endregion

        #region Message Handling

        public RdmPacket ActionReceivedMessage(RdmPacket packet)
        {
            if (!IsOnline)
                return null;

            if (!packet.ValidateChecksum())
            {
                Log.Warn("Received RDM message with invalid checksum.");
                Counters[0].IllegalFormat++;
                return null;
            }

            bool messageDirectedToMe = false;

            var pid = packet.ParameterId;
            var cc = packet.CommandClass;

            // Each check below rejects the packet without any reply. The whole-device checksum
            // failure above is counted under PID 0 because the PID field itself cannot be trusted
            // yet.
            if (packet.SubStartCode != 0x1)
            {
                Counters[pid].IllegalFormat++;
                Log.Warn("RDM Packet received with illegal Sub Start Code.");
                return null;
            }

            if (packet.MessageCount != 0)
            {
                Counters[pid].IllegalFormat++;
                Log.Warn("RDM Packet received with illegal message count.");
                return null;
            }

            if (packet.IsResponse)
            {
                Log.Warn("An RDM Responders was sent a response packet. This should never happen.");
                Counters[pid].IllegalFormat++;
                return null;
            }

            if (packet.Port == 0)
            {
                Log.Warn("An RDM Responders was sent a command with Port ID set to 0. This should never happen.");
                Counters[pid].IllegalFormat++;
                return null;
            }

            // A packet is handled when it is addressed to this UID or is a broadcast to this
            // manufacturer or to all manufacturers (0xFFFF). Any other destination is ignored
            // silently.
            if (packet.DestinationUID == Uid)
            {
                messageDirectedToMe = true;
            }
            else if (packet.DestinationUID.IsBroadcast)
            {
                if (packet.DestinationUID.ManufacturerCode == Uid.ManufacturerCode)
                {
                    Counters[pid].Broadcast++;
                    Log.Info(string.Format("Received Vendor cast pid {0}", RdmPayload.GetPayloadName(cc, pid)));
                }
                else if (packet.DestinationUID.RawManufacturerCode == 0xFFFF)
                {
                    Counters[pid].Broadcast++;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }

            // Sub-device numbers run from 1 to SubDeviceCount, so any higher value is rejected
            // here except 0xFFFF, the all-sub-devices call, which is handled further down. A NACK
            // is only sent back for a directly addressed request; broadcasts are counted and
            // dropped.
            if (packet.SubDevice > SubDeviceCount && packet.SubDevice != RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES)
            {
                Log.Warn(string.Format("Received an RDM message for sub device {0} which is not valid for this responder.", packet.SubDevice));
                Counters[pid].NACK++;
                if (messageDirectedToMe)
                {
                    return GenerateResponse(packet, new RDM_NACK_REASON(cc, pid, RDM_NACK_REASONS.SUB_DEVICE_OUT_OF_RANGE), RDM_RESPONSE_TYPE.ACK);
                }
                return null;
            }

            AHandler getHandler;
            AHandler setHandler = null;

            if (packet.SubDevice == 0)
            {
                PidHandlerStorage.GetHandlers(pid, out getHandler, out setHandler);
            }
            else
            {
                SubDevices.PidHandlerStorage.GetHandlers(pid, out getHandler, out setHandler);
            }
            AHandler targetHandler = null;

            if (cc == RDM_CC.GET_COMMAND)
            {
                targetHandler = getHandler;
                Counters[pid].ReceivedGet++;
            }
            else if (cc == RDM_CC.SET_COMMAND)
            {
                targetHandler = setHandler;
                Counters[pid].ReceivedSet++;
            } else {
                Log.Warn("Should not have received this type of Command Class 0x" + cc.ToString("X2"));
                Counters[pid].IllegalFormat++;
                return null;
            }

            // A GET to all sub-devices at once can never be answered with one reply, so it is
            // NACKed when addressed to this device and counted as an illegal format when
            // broadcast. A SET to all sub-devices is only allowed when the handler declares
            // SupportsSubDeviceAllCall.
            if (packet.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES)
            {
                if (cc == RDM_CC.GET_COMMAND)
                {
                    if (messageDirectedToMe)
                    {
                        Counters[pid].NACK++;
                        return GenerateResponse(packet, new RDM_NACK_REASON(cc, pid, RDM_NACK_REASONS.SUB_DEVICE_OUT_OF_RANGE), RDM_RESPONSE_TYPE.ACK);
                    } else {
                        Counters[pid].IllegalFormat++;
                        Log.Warn("Illegal message format for SUB_DEVICE_ALL_CALL was broadcasted.");
                        return null;
                    }

                }
                else if (cc == RDM_CC.SET_COMMAND)
                {
                    // A null handler falls through on purpose so the unknown-PID and
                    // unsupported-command-class checks below can pick the NACK reason.
                    if ((targetHandler != null) && !targetHandler.SupportsSubDeviceAllCall)
                    {
                        Counters[pid].NACK++;
                        Log.Error("Set to SUB_DEVICE_ALL_CALL has not been implemented for this pid.", new NotImplementedException());
                        if (messageDirectedToMe)
                        {
                            return GenerateResponse(packet, new RDM_NACK_REASON(cc, pid, RDM_NACK_REASONS.SUB_DEVICE_OUT_OF_RANGE), RDM_RESPONSE_TYPE.ACK);
                        }
                        return null;
                    }

                } else
                {
                    Counters[pid].IllegalFormat++;
                    Log.Warn("Illegal message format for SUB_DEVICE_ALL_CALL.");
                    return null;
                }
            }

            // ACK_OVERFLOW state only holds while the controller keeps asking for the same PID.
            // Any request for another PID drops the partly sent overflow sequence and restarts its
            // counter.
            if (AckOverflowPid != 0 && pid != AckOverflowPid)
            {
                AckOverflowPid = 0;
                AckOverflowCounter = 0;
            }

            // When neither a GET nor a SET handler exists the PID is unknown. When only the other
            // command class has a handler, the reply is unsupported command class instead.
            if (targetHandler == null)
            {
                Counters[pid].NACK++;
                if (!messageDirectedToMe)
                {
                    return null;
                }

                if ((getHandler == null) && (setHandler == null))
                {
                    return GenerateResponse(packet, new RDM_NACK_REASON(cc, pid, RDM_NACK_REASONS.UNKNOWN_PID), RDM_RESPONSE_TYPE.ACK);
                }
                else
                {
                    return GenerateResponse(packet, new RDM_NACK_REASON(cc, pid, RDM_NACK_REASONS.UNSUPPORTED_COMMAND_CLASS), RDM_RESPONSE_TYPE.ACK);
                }
            }

            // With a bad PDL a directly addressed request returns a FORMAT_ERROR NACK here. A
            // broadcast with a bad PDL is dropped without a reply and never reaches the handler.
            if (!RdmPayload.IsLegalLength(packet.Payload))
            {
                Counters[pid].IllegalFormat++;
                Counters.IncrementCounter(pid, RDM_RESPONSE_TYPE.NACK_REASON);
                Log.Warn("RDM Payload received with illegal PDL" + string.Format(" - src:{0} dst:{1} transaction:{2} pid:0x{3:x4} pdl:{4}", packet.SourceUID, packet.DestinationUID, packet.TransactionNumber, packet.ParameterId, packet.ParameterDataLength));
                if (messageDirectedToMe)
                {
                    return GenerateResponse(packet, new RDM_NACK_REASON(cc, pid, RDM_NACK_REASONS.FORMAT_ERROR), RDM_RESPONSE_TYPE.ACK);
                }
                return null;
            }

            // The handler runs for broadcasts too, so broadcast SETs still change state. Only the
            // reply is withheld for them.
            RdmResponseInfo response = targetHandler.ProcessMessage(packet);
            if (!messageDirectedToMe)
            {
                return null;
            }

            // A handler that returns nothing is reported to the controller as a hardware fault
            // rather than leaving the request unanswered.
            if (response == null)
            {
                Log.Error("Null payload information exception from handler");
                Counters[pid].NACK++;
                return GenerateResponse(packet, new RDM_NACK_REASON(cc, pid, RDM_NACK_REASONS.HARDWARE_FAULT), RDM_RESPONSE_TYPE.ACK);
            }

            // Each ACK_OVERFLOW reply for the current PID adds one to AckOverflowCounter, and a
            // final ACK resets it to 0. A reply of any other type leaves it as it is.
            if (response.ResponseType == RDM_RESPONSE_TYPE.ACK_OVERFLOW)
            {
                AckOverflowPid = pid;
                AckOverflowCounter++;
            }

            if (response.ResponseType == RDM_RESPONSE_TYPE.ACK)
            {
                AckOverflowCounter = 0;
            }

            // Counters are keyed by the PID of the response payload, which for a NACK reason
            // payload is the PID passed in when it was built.
            Counters.IncrementCounter(response.ResponsePayload.PID, response.ResponseType);

            return GenerateResponse(packet, response.ResponsePayload, response.ResponseType);
        }

        protected virtual RdmPacket GenerateResponse(
            RdmPacket packet,
            RdmPayload responsePayload,
            RDM_RESPONSE_TYPE type = RDM_RESPONSE_TYPE.ACK
            )
        {
            // Every response carries the current queued-message count, so the controller can tell
            // that status messages are waiting.
            return RdmPacket.GenerateResponse(packet, responsePayload, type, MessageCount);
        }

        protected virtual QueuedMessageStack queuedMessageStack { get; set; }

        private byte MessageCount
        {
            get
            {
                return queuedMessageStack.Count;
            }
        }

        byte IEmulatedRdmDevice.MessageCount
        {
            get
            {
                return MessageCount;
            }
        }

        private RdmResponseInfo GetNextQueuedMessage()
        {
            return queuedMessageStack.Pop();
        }

        RdmResponseInfo IEmulatedRdmDevice.GetNextQueuedMessage()
        {
            return GetNextQueuedMessage();
        }

        /// <summary>
        /// Queues the specifed payload to be sent when DISCOVERY_BRANCH or QUEUED STATUS_MESSAGES are
        /// called.
        /// </summary>
        /// <param name="payload"></param>
        public void QueueNewMessage(RdmResponseInfo payload)
        {
            // Forces an immediate tick so a waiting controller sees the new message count without
            // waiting for the next scheduled tick.
            queuedMessageStack.Push(payload);
            TickManager.TickNow(LibrarySetup.TickRunnerName);
        }

        private ConcurrentQueue<Tuple<RdmPacket, Action<RdmPacket, object>, object>> packetQueue =
            new ConcurrentQueue<Tuple<RdmPacket, Action<RdmPacket, object>, object>>();

        /// <summary>
        /// Adds a packet at the end of the processing queue.
        /// </summary>
        /// <param name="packet">The packet received for processing</param>
        /// <param name="responseFunction">The delegate used to handle the response</param>
        /// <param name="e">The object to pass to the delegate handling the response, associating
        /// the packet with the underlying hardware.</param>
        public void QueueReceivedMessage(RdmPacket packet, Action<RdmPacket, object> responseFunction, object e)
        {
            // Packets for other UIDs never enter the queue. Broadcasts are queued, and further
            // filtering happens in ActionReceivedMessage.
            if (packet.DestinationUID == Uid || packet.DestinationUID.IsBroadcast)
            {
                packetQueue.Enqueue(new Tuple<RdmPacket, Action<RdmPacket, object>, object>(packet, responseFunction, e));
                TickManager.TickNow(LibrarySetup.TickRunnerName);
            }
        }

        #endregion

        #region DMX

        public DmxPersonalityStorage personalityStorage;

        protected abstract void SetupDefaultSharedStore();

        protected abstract void SetupDefaultPidHandlers();

        protected abstract void SetupPersonalities();

        public byte PersonalityCount
        {
            get
            {
                return personalityStorage.PersonalityCount;
            }
        }

        /// <summary>
        /// Returns the current dmx personality. If called from a sub device, the data will be pulled directly here.
        /// </summary>
        /// <returns></returns>
        public DmxPersonality GetCurrentPersonality()
        {
            var dmxStore = GetShardData<DmxAddressStore>();
            byte personalityIndex;
            if(dmxStore == null)
            {
                // When no DMX address store exists, personality 1 is used.
                personalityIndex = 1;
            } else
            {
                personalityIndex = dmxStore.PersonalityIndex.Get();
            }
            return personalityStorage[personalityIndex];
        }

        public DmxPersonality GetPersonality(byte index)
        {
            return personalityStorage[index];
        }

        #endregion

        #region Ticks/Connect/Disconnect/Shutdown

        public virtual void Tick(long tick)
        {
            Tuple<RdmPacket, Action<RdmPacket, object>, object> p;
            // Only one queued packet is handled per tick, and it is processed in arrival order.
            // The response callback is only called when a reply packet was produced.
            if (packetQueue.TryDequeue(out p))
            {
                RdmPacket responsePacket = ActionReceivedMessage(p.Item1);
                if (responsePacket != null)
                {
                    p.Item2(responsePacket, p.Item3);
                }
            }
            // Device hours go up by one every five minutes of online time. The timer restarts from
            // the current tick each time it elapses.
            if(powerOnTimer?.HasElapsed(tick) ?? false) {
                GetShardData<DeviceCounterStore>()?.DeviceHours.Increment();
                powerOnTimer.Restart(tick);
            }
        }

        PausableTickTimer powerOnTimer;
        
        public virtual void Connect()
        {
            // Status messages left over from before the connection are dropped, and each connect
            // counts as one power cycle.
            queuedMessageStack.ClearQueue();

            GetShardData<DeviceCounterStore>()?.DevicePowerCycles.Increment();
            IsOnline = true;
            Log.Info(string.Format("Connected to {0}", GatewayPort));
            // The timer is created on the first connect and resumed on later connects, so partial
            // intervals carry over across disconnects.
            if(powerOnTimer == null) {
                powerOnTimer = new PausableTickTimer(new TimeSpan(0, 5, 0));
            } else {
                powerOnTimer.Continue();
            }
        }

        public virtual void Disconnect()
        {
            IsOnline = false;
            queuedMessageStack.ClearQueue();
            Log.Info("Disconnected");
            // Pausing keeps the elapsed part of the current interval for the next Connect.
            powerOnTimer?.Pause();
        }

        public virtual bool IsConnected { get { return IsOnline; } }

        #endregion

        #region Utility

        /// <summary>
        /// Resets all classic and historical counters.
        /// </summary>
        public void ResetCounters()
        {
            Counters.ResetCounters();
            Log.Info("Counters reset.");
        }

        void IPacketCounters.ClearCounters()
        {
            Counters.ClearCounters();
            Log.Info("Counters cleared.");
        }

        #endregion

        #region UI Only Properties

        bool IJsonCollapsable.IsCollapsed { get { return isCollapsed; } set { isCollapsed = value; } }
        private bool isCollapsed = true;

        /// <summary>
        /// This shares the collapsed flag with IJsonCollapsable, so showing counters and collapsing
        /// change the same value.
        /// </summary>
        bool IPacketCounters.ShowCounters { get { return isCollapsed; } set { isCollapsed = value; } }

        public ushort ControlField
        {
            get
            {
                ushort controlField = 0;
                if (SubDevices.Count > 0)
                {
                    // Bit 0x0002 is set only when at least one sub-device exists.
                    controlField |= 0x0002;
                }
                return controlField;
            }
        }

        public RdmUid BindingUid { get { return RdmUid.Empty; } }

        #endregion

    }
}
