/*
 * 2-byte SET response for endpoint mode, carrying only GET_IDENTIFY_ENDPOINT's fields and no mode
 * byte.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.ENDPOINT_MODE, Min_PDL = 2, Max_PDL = 2, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_RESPONSE_ENDPOINT_MODE", HelpfulName = "", Description = "", PageNumber = "19")]
    public class SET_RESPONSE_ENDPOINT_MODE : GET_IDENTIFY_ENDPOINT
    {
        public SET_RESPONSE_ENDPOINT_MODE(IBuffer packet) : base(packet)
        {
        }

        public SET_RESPONSE_ENDPOINT_MODE() : base()
        {
        }
    }
}
