/*
 * Answers GET LAMP_HOURS from a counter store. Sub-device 0 uses the root's store, captured at
 * construction. Other sub-devices use the addressed sub-device's store, looked up on each request.
 * A missing store gives HARDWARE_FAULT and an unset counter UNKNOWN_PID. Otherwise the hour value
 * is written into one reused response object and ACKed.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetLampHoursHandler : AHandler
    {
        /// <summary>
        /// Root counter store resolved once; a null value here surfaces as a HARDWARE_FAULT NACK
        /// for sub-device 0.
        /// </summary>
        private readonly DeviceCounterStore rootData;

        static GetLampHoursHandler()
        {
            StorageRequirements[typeof(GetLampHoursHandler)] = new[] { typeof(DeviceCounterStore) };
        }

        private GET_RESPONSE_LAMP_HOURS response = new GET_RESPONSE_LAMP_HOURS();
        
        public GetLampHoursHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.LAMP_HOURS, device, true, false)
        {
            this.rootData = Device.GetShardData<DeviceCounterStore>();
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            DeviceCounterStore data = null;

            if (rdmPacket.SubDevice == 0)
            {
                data = rootData;
            }
            else
            {
                // Looked up per request rather than cached like the root store.
                data = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DeviceCounterStore>();
            }

            if (data == null)
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
            }

            // Return unknown PID if not supported (needed for conformance)
            if (!data.LampHours.Get().HasValue)
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.UNKNOWN_PID);
            }

            // Return lamp hours.            
            response.LampHours = data.LampHours.Get().Value;

            return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
        }
    }
}
