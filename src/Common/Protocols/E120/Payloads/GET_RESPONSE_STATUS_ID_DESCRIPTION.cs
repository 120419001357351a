/*
 * Models the status ID description reply as one string spanning the whole payload. PDL sets its
 * length from 0 to 32, and the getter returns null when RdmPayload.GetString rejects any byte.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.STATUS_ID_DESCRIPTION, Min_PDL = 0, Max_PDL = 32, FormalName = "GET_RESPONSE_STATUS_ID_DESCRIPTION", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "52")]
    public class GET_RESPONSE_STATUS_ID_DESCRIPTION : RdmPayload
    {
        public GET_RESPONSE_STATUS_ID_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_STATUS_ID_DESCRIPTION() { }

        [RdmField("Status Description")]
        public string StatusDescription
        {
            get { return this.GetString(0, PDL); }
            set { this.SetString(0, PDL, 32, value); }
        }
    }
}
