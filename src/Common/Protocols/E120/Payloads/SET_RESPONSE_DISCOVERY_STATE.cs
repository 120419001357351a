/*
 * 2-byte SET response for discovery state, carrying only GET_IDENTIFY_ENDPOINT's fields and none
 * of the discovery data.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DISCOVERY_STATE, Min_PDL = 2, Max_PDL = 2, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_RESPONSE_DISCOVERY_STATE", HelpfulName = "", Description = "", PageNumber = "30")]
    public class SET_RESPONSE_DISCOVERY_STATE : GET_IDENTIFY_ENDPOINT
    {
        public SET_RESPONSE_DISCOVERY_STATE(IBuffer packet) : base(packet)
        {
        }

        public SET_RESPONSE_DISCOVERY_STATE() : base()
        {
        }
    }
}
