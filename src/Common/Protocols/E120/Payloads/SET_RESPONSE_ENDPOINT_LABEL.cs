/*
 * 2-byte SET response for an endpoint label, which echoes no label text and uses only the fields
 * of GET_IDENTIFY_ENDPOINT.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.ENDPOINT_LABEL, Min_PDL = 2, Max_PDL = 2, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_RESPONSE_ENDPOINT_LABEL", HelpfulName = "", Description = "", PageNumber = "27")]
    public class SET_RESPONSE_ENDPOINT_LABEL : GET_IDENTIFY_ENDPOINT
    {
        public SET_RESPONSE_ENDPOINT_LABEL(IBuffer packet) : base(packet)
        {
        }

        public SET_RESPONSE_ENDPOINT_LABEL() : base()
        {
        }
    }
}
