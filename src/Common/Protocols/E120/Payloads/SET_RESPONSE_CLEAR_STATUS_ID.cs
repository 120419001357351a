/*
 * Models the reply to the clear status ID SET, which has no payload; the parameterless constructor
 * produces a header-only buffer from Max_PDL 0.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.CLEAR_STATUS_ID, Min_PDL = 0, Max_PDL = 0, FormalName = "SET_RESPONSE_CLEAR_STATUS_ID", HelpfulName = "", Description = "", PageNumber = "53")]
    public class SET_RESPONSE_CLEAR_STATUS_ID : RdmPayload
    {
        public SET_RESPONSE_CLEAR_STATUS_ID(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_CLEAR_STATUS_ID() { }
    }
}
