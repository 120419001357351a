/*
 * 3-byte SET request for RDM traffic enable, reusing the GET response layout, so byte 2 reads as
 * raw byte or boolean.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.RDM_TRAFFIC_ENABLE, Min_PDL = 3, Max_PDL = 3, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_RDM_TRAFFIC_ENABLE", HelpfulName = "", Description = "", PageNumber = "29")]
    public class SET_RDM_TRAFFIC_ENABLE : GET_RESPONSE_RDM_TRAFFIC_ENABLE
    {
        public SET_RDM_TRAFFIC_ENABLE(IBuffer packet) : base(packet)
        {
        }

        public SET_RDM_TRAFFIC_ENABLE() : base()
        {
        }
    }
}
