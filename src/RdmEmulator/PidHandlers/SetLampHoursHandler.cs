/*
 * Handles SET LAMP_HOURS. Sub-device 0 writes the root counter store cached at construction, and
 * the ALL_DEVICES address writes every sub-device's store and ACKs straight after the loop. Any
 * other number writes that one sub-device's store. The null-store HARDWARE_FAULT NACK applies only
 * on the single-target paths, and a payload that is not SET_LAMP_HOURS makes the method return
 * null.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetLampHoursHandler : AHandler
    {
        /// <summary>
        /// Root counter store, fetched once; null makes sub-device 0 requests NACK with
        /// HARDWARE_FAULT.
        /// </summary>
        private readonly DeviceCounterStore rootData;

        static SetLampHoursHandler()
        {
            StorageRequirements[typeof(SetLampHoursHandler)] = new[] { typeof(DeviceCounterStore) };
        }

        private readonly SET_RESPONSE_LAMP_HOURS response = new SET_RESPONSE_LAMP_HOURS();
        
        public SetLampHoursHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.LAMP_HOURS, device, true, true)
        {
            this.rootData = ((IEmulatedRdmDevice)Device).GetShardData<DeviceCounterStore>();
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_LAMP_HOURS powerCycles)
            {
                DeviceCounterStore data = null;

                if (rdmPacket.SubDevice == 0)
                {
                    data = rootData;
                }
                else
                {
                    // ALL_DEVICES is checked before indexing SubDevices, so the broadcast value is
                    // never used as an index.
                    if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES)
                    {
                        foreach (IEmulatedSubDevice device in RootDevice.SubDevices)
                        {
                            data = device.GetShardData<DeviceCounterStore>();
                            data.LampHours.Set(powerCycles.LampHours);
                        }

                        // Returns here, so the single-store null check and write below are skipped
                        // for broadcasts.
                        return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
                    }
                    else
                        data = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DeviceCounterStore>();
                }

                if (data == null)
                {
                    return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
                }

                // Single-target write, shared by the root and specific sub-device cases.
                data.LampHours.Set(powerCycles.LampHours);
                return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
            }
            return null;
        }
    }
}
