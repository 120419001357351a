/*
 * 3-byte SET request for endpoint mode, reusing the GET response layout with the mode at byte 2 as
 * raw byte or enum.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.ENDPOINT_MODE, Min_PDL = 3, Max_PDL = 3, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_ENDPOINT_MODE", HelpfulName = "", Description = "", PageNumber = "19")]
    public class SET_ENDPOINT_MODE : GET_RESPONSE_ENDPOINT_MODE
    {
        public SET_ENDPOINT_MODE(IBuffer packet) : base(packet)
        {
        }

        public SET_ENDPOINT_MODE() : base()
        {
        }
    }
}
