/*
 * GET request for endpoint timing, fixed at 2 bytes, with all fields inherited from
 * GET_IDENTIFY_ENDPOINT and nothing of its own added.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.ENDPOINT_TIMING, Min_PDL = 2, Max_PDL = 2, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_ENDPOINT_TIMING", HelpfulName = "", Description = "", PageNumber = "34")]
    public class GET_ENDPOINT_TIMING : GET_IDENTIFY_ENDPOINT
    {
        public GET_ENDPOINT_TIMING(IBuffer packet) : base(packet)
        {
        }

        public GET_ENDPOINT_TIMING() : base()
        {
        }
    }
}
