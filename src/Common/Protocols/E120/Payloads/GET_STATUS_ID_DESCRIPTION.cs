/*
 * Models the status ID description request, which carries one big-endian 16-bit status ID at
 * payload offset 0. The parameterless constructor sizes two bytes from Max_PDL.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.STATUS_ID_DESCRIPTION, Min_PDL = 0, Max_PDL = 2, FormalName = "GET_STATUS_ID_DESCRIPTION", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "52")]
    public class GET_STATUS_ID_DESCRIPTION : RdmPayload
    {
        public GET_STATUS_ID_DESCRIPTION(IBuffer packet) : base(packet) { }
        public GET_STATUS_ID_DESCRIPTION() { }

        [RdmField("Status ID", ToolTip = "")]
        public ushort StatusID
        {
            get { return this.GetUInt16(0); }
            set { this.SetUInt16(0, value); }
        }
    }
}
