/*
 * Describes the acknowledgement to SET PERFORM_SELFTEST, which carries no parameter data. One
 * constructor wraps a received buffer and the other builds an empty payload.
 */
using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.PERFORM_SELFTEST,
        Min_PDL = 0, Max_PDL = 0, FormalName = "SET_RESPONSE_PERFORM_SELFTEST", HelpfulName = "", Description = "", PageNumber="96")]
    public class SET_RESPONSE_PERFORM_SELFTEST : RdmPayload
    {
        public SET_RESPONSE_PERFORM_SELFTEST(IBuffer packet) : base(packet)
        {

        }
        public SET_RESPONSE_PERFORM_SELFTEST() : base() { }
    }
}
