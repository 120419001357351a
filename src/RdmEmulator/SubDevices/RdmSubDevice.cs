/*
 * Represents one sub-device under an emulated root responder. It keeps its own shared stores by
 * type, while its sensor definitions, PID lists and personalities come from data the root holds
 * for all its sub-devices. Properties read from stores fall back to defaults when a store is
 * missing, and private properties exist only to shape the JSON output.
 */
using log4net;
using Newtonsoft.Json;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.RdmEmulator.Sensors;
using QuataNex.RdmEmulator.StorageTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuataNex.RdmEmulator.SubDevices
{
    public  class RdmSubDevice : IEmulatedSubDevice
    {
        protected IEmulatedRdmDevice RootDevice { get; }

        IEmulatedRdmDevice IEmulatedSubDevice.RootDevice => this.RootDevice;

        private readonly SubDeviceStorage subDevices;

        [JsonProperty("index")]
        public ushort SubDeviceIndex { get; }

        [JsonProperty("label")]
        public string Label { 
            get
            {
                // A missing DeviceInfoStore and a null label both give "Not Labelled".
                var deviceInfo = this.GetShardData<DeviceInfoStore>();
                if (deviceInfo == null)
                    return "Not Labelled";
                if (deviceInfo.DeviceLabel.Get() == null)
                    return "Not Labelled";
                return deviceInfo.DeviceLabel.Get();
            }
            set
            {
                // Does nothing when the sub-device has no DeviceInfoStore.
                this.GetShardData<DeviceInfoStore>()?.DeviceLabel?.Set(value);
            }
        }

        [JsonIgnore]
        public byte SensorCount
        {
            // The count comes from the root's shared sensor definitions, while the values are kept
            // per sub-device.
            get => this.Sensors.Count;
        }

        public RdmSensorValue GetSensorValue(byte sensorIndex)
        {
            // Throws KeyNotFoundException for an index that has no value stored.
            return SensorValues[sensorIndex];
        }

        [JsonIgnore]
        public SensorStorage Sensors
        {
            get
            {
                return this.RootDevice.SubDeviceSensors;
            }
        }

        [JsonProperty("sensors")]
        public Dictionary<byte, RdmSensorValue> SensorValues { get; } = new Dictionary<byte, RdmSensorValue>();

        [JsonIgnore]
        private Dictionary<Type, ASharedStore> Storage = new Dictionary<Type, ASharedStore>();

        public RdmSubDevice(IEmulatedRdmDevice host, ushort subDeviceIndex)
            : base()
        {
            this.RootDevice = host;
            this.SubDeviceIndex = subDeviceIndex;
            // The root's sub-device storage is captured once at construction.
            this.subDevices = host.SubDevices;     
        }

        /// <summary>
        /// Gets the storage object as an interface type so the consumer does not have to cast to the storage object type. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetShardData<T>() where T : ASharedStore
        {
            // Keys are exact runtime types: a store added as a derived type is not found by asking
            // for its base type.
            if (Storage.ContainsKey(typeof(T)))
            {
                return (T)Storage[typeof(T)];
            }
            return default(T);
        }

        public bool HasStorage(Type store)
        {
            return Storage.ContainsKey(store);
        }

        internal bool SetSharedStorage(ASharedStore data)
        {
            // A second store of the same runtime type is refused and logged, and the first one
            // stays.
            if(Storage.ContainsKey(data.GetType()))
            {
                this.RootDevice.Log.Error("Can not add multiple storage items for a singe type");
                return false;
            }

            Storage.Add(data.GetType(),data);
            return true;
        }

        public ushort[] SupportedPids(bool IncludeRequiredPids = false)
        {
            // The caller's flag is overwritten, so the list without mandatory PIDs is returned in
            // every case.
            IncludeRequiredPids = false;
            return subDevices.SupportedPids(IncludeRequiredPids);
        }



        public DmxPersonality GetCurrentPersonality()
        {
            var addressStore = this.GetShardData<DmxAddressStore>();
            // Without a DmxAddressStore, personality 1 of the shared list is used.
            byte index = addressStore?.PersonalityIndex.Get() ?? 1;
            return subDevices.personalityStorage[index];
        }

        public DmxPersonality GetPersonality(byte index)
        {
            return subDevices.GetPersonality(index);
        }

        public void FactoryRestore()
        {
            // Works on a snapshot of the stores and resets each one.
            this.Storage.Values.ToList().ForEach((s) => s.ResetToFactoryDefaults());
        }

        public bool IsUsingFactorySettings()
        {
            // A sub-device with no stores reports true.
            foreach (var store in this.Storage.Values.ToList())
            {
                if (!store.IsUsingFactoryDefaults())
                {
                    return false;
                }
            }
            return true;
        }

        public byte PersonalityCount => subDevices.PersonalityCount;

        [JsonIgnore]
        public ILog Log => RootDevice.Log;

        [JsonProperty("identifying")]
        private bool identifying
        {
            get
            {
                return this.GetShardData<DeviceInfoStore>()?.IsIdentifying?.Get() ?? false;
            }
        }

        [JsonProperty("dmxPersonalityCount")]
        private int dmxPersonalityCount
        {
            get
            {
                return this.PersonalityCount;
            }
        }

        [JsonProperty("startAddress")]
        private int startAddress
        {
            get
            {
                // Serialised as 0 when the sub-device has no DmxAddressStore.
                return this.GetShardData<DmxAddressStore>()?.DmxAddress?.Get() ?? 0;
            }
        }

        [JsonProperty("dmxPersonalityIndex")]
        private int dmxPersonalityIndex
        {
            get
            {
                // Follows GetCurrentPersonality, including its fallback to personality 1.
                return GetCurrentPersonality().Index;
            }
        }
    }
}
