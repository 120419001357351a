/*
 * Models the status messages request: one payload byte, read and written raw as StatusType, naming
 * the status type being requested.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.STATUS_MESSAGES, Min_PDL = 1, Max_PDL = 1, CanOverflow = false, FormalName = "GET_STATUS_MESSAGES", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "47")]
    public class GET_STATUS_MESSAGES : RdmPayload
    {
        public GET_STATUS_MESSAGES(IBuffer packet) : base(packet) { }
        public GET_STATUS_MESSAGES() { }

        [RdmField("Requested Status Type", ToolTip = "")]
        public byte StatusType
        {
            get { return base[0]; }
            set { base[0] = value; }
        }
    }
}
