/*
 * GET request for RDM traffic enable, fixed at 2 bytes, taking every field from
 * GET_IDENTIFY_ENDPOINT and adding none of its own.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.RDM_TRAFFIC_ENABLE, Min_PDL = 2, Max_PDL = 2, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RDM_TRAFFIC_ENABLE", HelpfulName = "", Description = "", PageNumber = "28")]
    public class GET_RDM_TRAFFIC_ENABLE : GET_IDENTIFY_ENDPOINT
    {
        public GET_RDM_TRAFFIC_ENABLE(IBuffer packet) : base(packet)
        {
        }

        public GET_RDM_TRAFFIC_ENABLE() : base()
        {
        }
    }
}
