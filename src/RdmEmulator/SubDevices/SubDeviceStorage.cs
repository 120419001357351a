/*
 * Holds a root responder's sub-devices by index, together with the PID handler table and DMX
 * personality list that all of them share. The indexer maps index 0 to the root itself and treats
 * the broadcast index as an error. Enumeration yields only the stored sub-devices.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.SubDevices;
using log4net;
using log4net.Appender;
using System;
using System.Collections.Generic;

namespace QuataNex.RdmEmulator.SubDevices
{
    public class SubDeviceStorage : IEnumerable<IEmulatedSubDevice>
    {
        protected IEmulatedRdmDevice RootDevice { get; }
        protected Dictionary<ushort, IEmulatedSubDevice> storage;
        public DmxPersonalityStorage personalityStorage;
        
        protected object storageLock = new object();

        public SubDeviceStorage(IEmulatedRdmDevice host)
        {
            this.RootDevice = host;
            // The handler table is created for sub-devices, so it skips the check against the
            // root's stores.
            this.PidHandlerStorage = new PidHandlerStorage(host, true);
            storage = new Dictionary<ushort, IEmulatedSubDevice>();
            personalityStorage = new DmxPersonalityStorage(RootDevice.Log);
        }


        public virtual ushort Count
        {
            get
            {
                // 65534 is the number of indices left once 0 (the root) and 0xFFFF (broadcast) are
                // excluded.
                if (this.storage.Count > 65534)
                {
                    throw new Exception($"Too many sub devices for {RootDevice}.");
                }
                return (ushort)this.storage.Count;
            }
        }

        public IEmulatedSubDevice this[ushort subDeviceIndex]
        {
            get
            {

                if (subDeviceIndex == 0) // Index zero is the root device. 
                {
                    return this.RootDevice;
                }

                if (subDeviceIndex == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES)
                {
                    RootDevice.Log.Error("Can not get sub device 0xffff this is reserved as a broadcast address.");
                    // The broadcast index is logged and yields null, the same result as an index
                    // that is not present.
                    return null;
                }

                if (this.storage.ContainsKey(subDeviceIndex))
                {
                    return this.storage[subDeviceIndex];
                }
                else
                {
                    return null;
                }
            }
        }


        
        #region enumerator
        /// <summary>
        /// Enumerates only the stored sub-devices, not the root returned for index 0.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.storage.Values.GetEnumerator();
        public IEnumerator<IEmulatedSubDevice> GetEnumerator() => this.storage.Values.GetEnumerator();
        #endregion

        internal void AddSubDevices(params RdmSubDevice[] rdmSubDevices)
        {
            foreach (var subDevice in rdmSubDevices)
            {
                // Dictionary.Add throws when two sub-devices share an index.
                this.storage.Add(subDevice.SubDeviceIndex, subDevice);
            }
        }

        internal PidHandlerStorage PidHandlerStorage {get;}
  

        internal ushort[] SupportedPids(bool IncludeRequiredPids)
        {
            return this.PidHandlerStorage.SupportedPids(IncludeRequiredPids);
        }

        public byte PersonalityCount { get { return this.personalityStorage.PersonalityCount; } }

        public DmxPersonality GetPersonality(byte index)
        {
            return this.personalityStorage[index];
        }
    }
}
