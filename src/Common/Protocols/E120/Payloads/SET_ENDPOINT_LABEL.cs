/*
 * SET request for an endpoint label, 2 to 34 bytes, reusing the GET response layout and its
 * PDL-derived text at offset 2.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.ENDPOINT_LABEL, Min_PDL = 2, Max_PDL = 34, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_ENDPOINT_LABEL", HelpfulName = "", Description = "", PageNumber = "27")]
    public class SET_ENDPOINT_LABEL : GET_RESPONSE_ENDPOINT_LABEL
    {
        public SET_ENDPOINT_LABEL(IBuffer packet) : base(packet)
        {
        }

        public SET_ENDPOINT_LABEL() : base()
        {
        }
    }
}
