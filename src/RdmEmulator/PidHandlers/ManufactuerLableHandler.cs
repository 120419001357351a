/*
 * Answers GET MANUFACTURER_LABEL from the root device's info store only; the addressed sub-device
 * is never consulted. A null store gives a HARDWARE_FAULT NACK and a null label an UNKNOWN_PID
 * NACK. Otherwise an ACK is sent with a cached payload. That payload is rebuilt only when the
 * label text differs from the text it was built from.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class ManufactuerLableHandler : ADeviceInfoHandler
    {
        /// <summary>
        /// Payload kept between requests; replaced only when labelTemp shows the label changed.
        /// </summary>
        private GET_RESPONSE_MANUFACTURER_LABEL response;
        /// <summary>
        /// Label text behind the cached response; starts null, so the first non-null label always
        /// builds a payload.
        /// </summary>
        private string labelTemp;
        static ManufactuerLableHandler()
        {
            StorageRequirements[typeof(ManufactuerLableHandler)] = new[] { typeof(DeviceInfoStore) };
        }

        public ManufactuerLableHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.MANUFACTURER_LABEL, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            if (this.rootInfo != null)
            {
                // Return unknown PID if not supported (needed for conformance)
                if (this.rootInfo.ManufacturerLabel.Get() == null)
                {
                    return Nack(rdmPacket, RDM_NACK_REASONS.UNKNOWN_PID);
                }
                else
                {
                    if (labelTemp != this.rootInfo.ManufacturerLabel.Get())
                    {
                        labelTemp = this.rootInfo.ManufacturerLabel.Get();
                        response = new
                          GET_RESPONSE_MANUFACTURER_LABEL(labelTemp);
                    }
                }
            }
            else
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
            }
            // Only reached with a non-null label, so response has been built by now.
            return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
        }
    }
}
