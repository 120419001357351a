/*
 * GET request for background discovery; the attribute fixes its parameter data at exactly 2 bytes,
 * and every field comes from GET_IDENTIFY_ENDPOINT.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.BACKGROUND_DISCOVERY, Min_PDL = 2, Max_PDL = 2, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_BACKGROUND_DISCOVERY", HelpfulName = "", Description = "", PageNumber = "32")]
    public class GET_BACKGROUND_DISCOVERY : GET_IDENTIFY_ENDPOINT
    {
        public GET_BACKGROUND_DISCOVERY(IBuffer packet) : base(packet)
        {
        }

        public GET_BACKGROUND_DISCOVERY() : base()
        {
        }
    }
}
