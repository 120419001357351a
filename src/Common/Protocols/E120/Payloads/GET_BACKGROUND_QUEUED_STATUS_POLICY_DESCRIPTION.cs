/*
 * Models the E1.37-7 request for a background queued status policy description, a single payload
 * byte naming the policy. The parameterless constructor sizes the buffer from Max_PDL 1, so the
 * byte exists before PolicyRequested is set.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION, Min_PDL = 1, Max_PDL = 1, StandardDocument = StandardDocuments.E137_7,
        FormalName = "GET_BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION", HelpfulName = "", Description = "", PageNumber = "44")]
    public class GET_BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION : RdmPayload
    {
        public GET_BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION() { }
        
        [RdmField("Policy Requested", ToolTip = "")]
        public byte PolicyRequested
        {
            get { return base[0]; }
            set { base[0] = value; }
        }
    }
}
