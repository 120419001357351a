/*
 * Describes the acknowledgement to SET CAPTURE_PRESET, which carries no parameter data. One
 * constructor wraps a received buffer and the other builds an empty payload.
 */
using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.CAPTURE_PRESET,
        Min_PDL = 0, Max_PDL = 0,
        FormalName = "SET_RESPONSE_CAPTURE_PRESET", HelpfulName = "", Description = "", PageNumber = "98")]
    public class SET_RESPONSE_CAPTURE_PRESET : RdmPayload
    {
        public SET_RESPONSE_CAPTURE_PRESET(IBuffer packet) : base(packet)
        {

        }
        public SET_RESPONSE_CAPTURE_PRESET() : base() { }
    }
}
