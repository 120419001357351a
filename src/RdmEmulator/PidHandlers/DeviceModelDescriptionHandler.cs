/*
 * Answers GET requests for the device model description using the root device's info store,
 * whichever sub-device the request addresses. If there is no store, it sends a HARDWARE_FAULT
 * NACK. If the description is null, it sends an UNKNOWN_PID NACK. Otherwise it sends an ACK
 * carrying a cached payload object, which is rebuilt only when the stored text differs from the
 * text it was last built from.
 */
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.RdmEmulator.StorageTypes;
using System.ComponentModel.DataAnnotations;

namespace QuataNex.RdmEmulator.PidHandlers
{
    class DeviceModelDescriptionHandler : ADeviceInfoHandler
    {
        /// <summary>
        /// Payload reused across requests and replaced only when the stored description changes.
        /// </summary>
        private GET_RESPONSE_DEVICE_MODEL_DESCRIPTION response;
        static DeviceModelDescriptionHandler()
        {
            StorageRequirements[typeof(DeviceModelDescriptionHandler)] = new[] { typeof(DeviceInfoStore) };
        }

        /// <summary>
        /// Description text the cached response was built from. It starts null, so the first
        /// non-null description always builds a payload.
        /// </summary>
        private string temp;
        public DeviceModelDescriptionHandler(IEmulatedRdmDevice device) 
            : base(RDM_COMMAND_CLASS.GET, RDM_PID.DEVICE_MODEL_DESCRIPTION, device, true, false)
        {
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            DeviceInfoStore data = null;
            if (rdmPacket.SubDevice == 0)
            {
                data = this.rootInfo;
            }
            else
            {
                // This is wonky. Subdevices don't have a device model description.
                data = this.rootInfo;
            }

            if (data != null)
            {
                // Return unknown PID if not supported (needed for conformance)
                if (data.DeviceModelDescription.Get() == null)
                {
                    return Nack(rdmPacket, RDM_NACK_REASONS.UNKNOWN_PID);
                }
                else
                {
                    if (temp != data.DeviceModelDescription.Get())
                    {
                        temp = data.DeviceModelDescription.Get();
                        response = new GET_RESPONSE_DEVICE_MODEL_DESCRIPTION(temp);
                    }
                }
            }
            else
            {
                return Nack(rdmPacket, RDM_NACK_REASONS.HARDWARE_FAULT);
            }
            // Reaching here means the description was non-null, so response was built on this call
            // or an earlier one.
            return new RdmResponseInfo(rdmPacket, response, RDM_RESPONSE_TYPE.ACK);
        }
    }
}
