/*
 * Answers GET LAMP_STRIKES. Sub-device 0 reads the root counter store cached at construction, and
 * other sub-devices read the addressed sub-device's store fetched on each request. A null store is
 * reported as HARDWARE_FAULT and an unset strike count as UNKNOWN_PID. A successful read fills a
 * single response object that is reused for every reply.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class GetLampStrikesHandler : AHandler
    {
        /// <summary>
        /// Root device's counter store, fetched once; null makes sub-device 0 requests NACK with
        /// HARDWARE_FAULT.
        /// </summary>
        private readonly DeviceCounterStore rootData;

        static GetLampStrikesHandler()
        {
            StorageRequirements[typeof(GetLampStrikesHandler)] = new[] { typeof(DeviceCounterStore) };
        }

        private GET_RESPONSE_LAMP_STRIKES response = new GET_RESPONSE_LAMP_STRIKES();

        public GetLampStrikesHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.LAMP_STRIKES, device, true, false)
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
                // Non-root sub-devices are resolved by index on every call.
                data = RootDevice.SubDevices[rdmPacket.SubDevice].GetShardData<DeviceCounterStore>();
            }

            if (data == null)
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
            }

            // Return unknown PID if not supported (needed for conformance)
            if (!data.LampStrikes.Get().HasValue)
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.UNKNOWN_PID);
            }

            // Return lamp strike count.            
            response.LampStrikes = data.LampStrikes.Get().Value;

            return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
        }
    }
}
