/*
 * Describes the payload of a GET PROXIED_DEVICES request, which has no parameter data and may not
 * be sent to sub-devices. One constructor wraps a received buffer and the other builds an empty
 * payload.
 */
using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.PROXIED_DEVICES,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "GET_PROXIED_DEVICE_COUNT", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "42")]
    public class GET_PROXIED_DEVICES : RdmPayload
    {
        public GET_PROXIED_DEVICES(IBuffer packet) : base(packet)
        {

        }
        public GET_PROXIED_DEVICES() : base() { }
    }
}
