/*
 * 3-byte SET request for background discovery, reusing the GET response layout unchanged, so the
 * enable flag sits at byte 2 as raw or boolean.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.BACKGROUND_DISCOVERY, Min_PDL = 3, Max_PDL = 3, StandardDocument = StandardDocuments.E137_7, FormalName = "SET_BACKGROUND_DISCOVERY", HelpfulName = "", Description = "", PageNumber = "33")]
    public class SET_BACKGROUND_DISCOVERY : GET_RESPONSE_BACKGROUND_DISCOVERY
    {
        public SET_BACKGROUND_DISCOVERY(IBuffer packet) : base(packet)
        {
        }

        public SET_BACKGROUND_DISCOVERY() : base()
        {
        }
    }
}
