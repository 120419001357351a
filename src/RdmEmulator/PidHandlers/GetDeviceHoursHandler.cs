/*
 * Answers GET DEVICE_HOURS from the counter store of the device this handler was built for,
 * whatever sub-device is addressed. The store is fetched once in the constructor. A missing store
 * gives a HARDWARE_FAULT NACK and an unset counter an UNKNOWN_PID NACK. Otherwise the request is
 * logged and the hour count is written into one reused response object.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetDeviceHoursHandler : AHandler
    {
        /// <summary>
        /// Counter store resolved at construction; may be null, which ProcessMessage reports as
        /// HARDWARE_FAULT.
        /// </summary>
        private DeviceCounterStore data;

        static GetDeviceHoursHandler()
        {
            StorageRequirements[typeof(GetDeviceHoursHandler)] = new[] { typeof(DeviceCounterStore) };
        }

        private GET_RESPONSE_DEVICE_HOURS response = new GET_RESPONSE_DEVICE_HOURS();

        public GetDeviceHoursHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_HOURS, device, false, false)
        {
            data = this.Device.GetShardData<DeviceCounterStore>();
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (data == null)
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
            }

            // Return unknown PID if not supported (needed for conformance)
            if (!data.DeviceHours.Get().HasValue)
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.UNKNOWN_PID);
            }

            Device.Log.Info($"Sending Device Hours to {rdmPacket.SourceUID}");
            // Overwrites the single response instance on each call instead of allocating a new
            // one.
            response.DeviceHours = data.DeviceHours.Get().Value;

            return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
        }
    }
}
