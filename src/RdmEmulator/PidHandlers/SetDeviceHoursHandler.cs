/*
 * Handles SET DEVICE_HOURS by writing the requested hours into the counter store captured at
 * construction, whatever sub-device is addressed. If that store is null, the handler NACKs with
 * HARDWARE_FAULT. If the payload is not SET_DEVICE_HOURS, it returns null. Otherwise it ACKs with
 * one reused response object.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class SetDeviceHoursHandler : AHandler
    {
        /// <summary>
        /// Counter store fetched once from the device this handler was built for; may be null.
        /// </summary>
        private DeviceCounterStore data;

        static SetDeviceHoursHandler()
        {
            StorageRequirements[typeof(SetDeviceHoursHandler)] = new[] { typeof(DeviceCounterStore) };
        }

        private readonly SET_RESPONSE_DEVICE_HOURS response = new SET_RESPONSE_DEVICE_HOURS();

        public SetDeviceHoursHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.SET, RDM_PID.DEVICE_HOURS, device, false, false)
        {
            data = this.Device.GetShardData<DeviceCounterStore>();
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (rdmPacket.Payload is SET_DEVICE_HOURS deviceHours)
            {
                // Checked only after the payload type matches, so a wrong payload yields null, not
                // a NACK.
                if (data == null)
                {
                    return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
                }

                // Putting value into memory store for hours.
                data.DeviceHours.Set(deviceHours.DeviceHours);

                return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
            }
            return null;
        }
    }
}
