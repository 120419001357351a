/*
 * Models the policy description reply by extending the request: byte 0 is still the policy number
 * and the label fills the rest. The label length follows PDL; for example, PDL 9 gives an 8-byte
 * label at offsets 1–8. The setter passes 32 as the maximum length.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION, Min_PDL = 1, Max_PDL = 33, StandardDocument = StandardDocuments.E137_7,
        FormalName = "GET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION", HelpfulName = "", Description = "", PageNumber = "44")]
    public class GET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION : GET_BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION
    {
        public GET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION() { }
        
        [RdmField("Label", ToolTip = "")]
        public string Label
        {
            get { return GetString(1, PDL - 1u); }
            set { SetString(1, PDL - 1, 32, value); }
        }
    }
}
