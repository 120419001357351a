using log4net;
using QuataNex.Common.Ticks;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.Sensors;
using QuataNex.RdmEmulator.SubDevices;
using Zalratec.USB;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuataNex.Common.Protocols.E117;
using QuataNex.LPE.Core;
using QuataNex.RdmEmulator.StorageTypes;
using QuataNex.Common;

namespace QuataNex.RdmEmulator {
    /// <summary>
    /// An emulated RDM device: UID, protocol version, message queue, subdevices and counters.
    /// </summary>
    public interface IEmulatedRdmDevice : ITick, IEmulatedSubDevice, IPacketCounters, IConnectable {

        int DeviceIndex { get; }

        RdmUid Uid { get; }
        bool IsOnline { get; }
        byte MajorProtocolVersion { get; }

        byte MinorProtocolVersion { get; }

        /// <summary>
        /// Designed to be the external in-bound access to a RDM capable device.
        /// This method queus all messages, and fires off a response based on the
        /// timing parameters defined by the E1.20 standard.
        /// </summary>
        /// <param name="packet"></param>
        void QueueReceivedMessage(RdmPacket packet, Action<RdmPacket, object> responseFunction, object e);

        /// <summary>
        /// Handles a packet now and returns the reply, where QueueReceivedMessage responds later
        /// through a callback.
        /// </summary>
        RdmPacket ActionReceivedMessage(RdmPacket packet);

        /// <summary>
        /// Gets or sets the gateway port.
        /// </summary>
        IVirtualRdmGatewayPort GatewayPort { get; set; }

        /// <summary>
        /// Gets the ack overflow counter.
        /// </summary>
        /// <value>The ack overflow counter.</value>
        int AckOverflowCounter { get; }

        RdmCounters Counters { get; }
        /// <summary>
        /// A byte, so the count it reports stays within 0 to 255.
        /// </summary>
        byte MessageCount { get; }

        /// <summary>
        /// Gets the next queued message's payload.
        /// This will increment , so repeated calls will return
        /// each message in the queue, untill the queue is empty,
        /// then null.
        /// </summary>
        RdmResponseInfo GetNextQueuedMessage();
        /// <summary>
        /// Adds a message to the queue that GetNextQueuedMessage reads from.
        /// </summary>
        void QueueNewMessage(RdmResponseInfo payload);

        #region SubDevice
        /// <summary>
        /// Sub devices have their own storage and their own sensors, apart from the root's.
        /// </summary>
        ushort SubDeviceCount { get; }
        SubDeviceStorage SubDevices { get; }
        SensorStorage SubDeviceSensors { get; }
        #endregion

        ushort ControlField { get; }

        RdmUid BindingUid { get; }
    }

    /// <summary>
    /// The members shared by the root device and its subdevices.
    /// </summary>
    public interface IEmulatedSubDevice {
        IEmulatedRdmDevice RootDevice { get; }

        /// <summary>
        /// Sub Device Number
        /// 0 if this is the root device
        /// 1 - 512 if this is a sub device
        /// </summary>
        /// <value>The sub dev num of parant.</value>
        ushort SubDeviceIndex { get; }

        string Label { get; set; }

        /// <summary>
        /// Gets shared data of type T, where T must come from ASharedStore.
        /// </summary>
        T GetShardData<T>() where T :ASharedStore;

        bool HasStorage(Type store);

        byte SensorCount { get; }
        SensorStorage Sensors { get; }

        /// <summary>
        /// The sensor index is a byte, matching SensorCount.
        /// </summary>
        RdmSensorValue GetSensorValue(byte sensorIndex);
        Dictionary<byte, RdmSensorValue> SensorValues { get; }

        /// <summary>
        /// Set the flag to include the required PIDs in the list.
        /// </summary>
        ushort[] SupportedPids(bool IncludeRequiredPids = false);

        byte PersonalityCount { get; }
        DmxPersonality GetCurrentPersonality();
        DmxPersonality GetPersonality(byte index);

        /// <summary>
        /// Gets the log for this device.
        /// </summary>
        /// <value>The log.</value>
        ILog Log { get; }

        void FactoryRestore();
        /// <summary>
        /// Tells whether the device is still on factory settings, for example after FactoryRestore.
        /// </summary>
        bool IsUsingFactorySettings();
    }
}
