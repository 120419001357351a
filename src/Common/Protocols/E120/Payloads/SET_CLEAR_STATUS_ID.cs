/*
 * Models the SET that clears status IDs, which has no payload; both constructors defer to
 * RdmPayload with Max_PDL 0.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.CLEAR_STATUS_ID, Min_PDL = 0, Max_PDL = 0, FormalName = "SET_CLEAR_STATUS_ID", HelpfulName = "", Description = "", PageNumber = "52")]
    public class SET_CLEAR_STATUS_ID : RdmPayload
    {
        public SET_CLEAR_STATUS_ID(IBuffer packet) : base(packet) { }
        public SET_CLEAR_STATUS_ID() { }
    }
}
