/*
 * Models the queued message request, whose single payload byte holds a status type. StatusType
 * casts the raw byte, so values not defined in the enum pass through unchanged.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.QUEUED_MESSAGE, Min_PDL = 1, Max_PDL = 1, FormalName = "GET_QUEUED_MESSAGE", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "46")]
    public class GET_QUEUED_MESSAGE : RdmPayload
    {
        public GET_QUEUED_MESSAGE(IBuffer packet) : base(packet) { }
        public GET_QUEUED_MESSAGE() { }
        /// <summary>
        /// The base constructor has already sized the payload to one byte from the attribute, so
        /// this only writes byte 0.
        /// </summary>
        public GET_QUEUED_MESSAGE(Constants.RDM_STATUS_TYPES statusType)
        {
            this.StatusTypeCode = (byte)statusType;
        }

        [RdmEnumField("Status Type Requested", typeof(Constants.RDM_STATUS_TYPES), ToolTip = "")]

        public byte StatusTypeCode
        {
            get { return base[0]; }
            set { base[0] = value; }
        }

        public Constants.RDM_STATUS_TYPES StatusType { get { return (Constants.RDM_STATUS_TYPES)this.StatusTypeCode; } }
    }
}
