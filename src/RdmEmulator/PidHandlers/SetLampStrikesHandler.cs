/*
 * Handles SET LAMP_STRIKES by writing the requested strike count to a counter store. Sub-device 0
 * uses the root store taken in the constructor. ALL_DEVICES loops over every sub-device and ACKs
 * as soon as the loop ends, and any other number uses that sub-device's own store. A null store on
 * a single-target path gives HARDWARE_FAULT, and a non-matching payload returns null.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetLampStrikesHandler : AHandler
    {
        /// <summary>
        /// Root counter store captured once at construction; may be null.
        /// </summary>
        private readonly DeviceCounterStore rootData;

        static SetLampStrikesHandler()
        {
            StorageRequirements[typeof(SetLampStrikesHandler)] = new[] { typeof(DeviceCounterStore) };
        }

        private readonly SET_RESPONSE_LAMP_STRIKES response = new SET_RESPONSE_LAMP_STRIKES();
        
        public SetLampStrikesHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.LAMP_STRIKES, device, true, true)
        {
            this.rootData = Device.GetShardData<DeviceCounterStore>();
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_LAMP_STRIKES lampStrikes)
            {
                DeviceCounterStore data = null;

                if (rdmPacket.SubDevice == 0)
                {
                    data = rootData;
                }
                else
                {
                    // Broadcast address is tested first so it is not used as a SubDevices index.
                    if (rdmPacket.SubDevice == RDM_ADDRESSING.SUB_DEVICE_AND_SENSOR.ALL_DEVICES)
                    {
                        // Each sub-device's store receives the same count; the loop keeps no
                        // record of which were updated.
                        foreach (IEmulatedSubDevice device in RootDevice.SubDevices)
                        {
                            data = device.GetShardData<DeviceCounterStore>();
                            data.LampStrikes.Set(lampStrikes.LampStrikes);
                        }

                        // Early ACK: broadcasts never reach the null check or single write below.
                        return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
                    }
                    else
                        data = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DeviceCounterStore>();
                }

                if (data == null)
                {
                    return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
                }

                // Write for the root or one sub-device after the store was found non-null.
                data.LampStrikes.Set(lampStrikes.LampStrikes);
                return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
            }
            return null;
        }
    }
}
