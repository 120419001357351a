/*
 * GET response for an endpoint label, 2 to 34 bytes long, whose text fills everything after offset
 * 2; SET_ENDPOINT_LABEL reuses it.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.ENDPOINT_LABEL, Min_PDL = 2, Max_PDL = 34, StandardDocument = StandardDocuments.E137_7, FormalName = "GET_RESPONSE_ENDPOINT_LABEL", HelpfulName = "", Description = "", PageNumber = "27")]
    public class GET_RESPONSE_ENDPOINT_LABEL : GET_IDENTIFY_ENDPOINT
    {
        public GET_RESPONSE_ENDPOINT_LABEL(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_ENDPOINT_LABEL() : base()
        {
        }


        [RdmField("Label", ToolTip = "")]
        public string Label
        {
            // Text length comes from PDL: a 12-byte payload reads 10 bytes of text, and a 2-byte
            // payload reads none.
            get { return GetString(2, (uint)(this.PDL - 2)); }
            // The 32 equals the room between offset 2 and the 34-byte maximum.
            set { SetString(2, PDL - 2, 32, value); }
        }
    }
}
