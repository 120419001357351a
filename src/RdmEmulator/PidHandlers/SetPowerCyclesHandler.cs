/*
 * Handles SET DEVICE_POWER_CYCLES by storing the requested count. Sub-device 0 uses the root
 * counter store taken in the constructor. The ALL_DEVICES address writes every sub-device's store
 * and ACKs immediately. Any other number writes only the addressed sub-device's store. A null
 * store on a single-target path gives a HARDWARE_FAULT NACK, and a payload that is not
 * SET_DEVICE_POWER_CYCLES makes the method return null.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetPowerCyclesHandler : AHandler
    {
        /// <summary>
        /// Root device's counter store fetched once; null causes HARDWARE_FAULT for sub-device 0
        /// requests.
        /// </summary>
        private readonly DeviceCounterStore rootData;

        static SetPowerCyclesHandler()
        {
            StorageRequirements[typeof(SetPowerCyclesHandler)] = new[] { typeof(DeviceCounterStore) };
        }

        private readonly SET_RESPONSE_DEVICE_POWER_CYCLES response = new SET_RESPONSE_DEVICE_POWER_CYCLES();
        
        public SetPowerCyclesHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.DEVICE_POWER_CYCLES, device, true, true)
        {
            // The cast to IEmulatedRdmDevice gives access to GetShardData on the Device property.
            this.rootData = ((IEmulatedRdmDevice)Device).GetShardData<DeviceCounterStore>();
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if(rdmPacket.Payload is SET_DEVICE_POWER_CYCLES powerCycles)
            {
                DeviceCounterStore data = null;

                if (rdmPacket.SubDevice == 0)
                {
                    data = rootData;
                }
                else
                {
                    // Checked before indexing so the broadcast address is handled as a loop, not
                    // as a single sub-device.
                    if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES)
                    {
                        foreach (IEmulatedSubDevice device in RootDevice.SubDevices)
                        {
                            data = device.GetShardData<DeviceCounterStore>();
                            data.DevicePowerCycles.Set(powerCycles.PowerCycleCount);
                        }
                    
                        // Broadcasts return here, bypassing the null check and the single-store
                        // write below.
                        return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
                    }
                    else                    
                        data = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DeviceCounterStore>();                    
                }

                if (data == null)
                {
                    return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
                }

                // Shared write for the root and single sub-device paths, reached only with a
                // non-null store.
                data.DevicePowerCycles.Set(powerCycles.PowerCycleCount);
                return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
            }
            return null;
        }
    }
}
