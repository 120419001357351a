/*
 * Models the communication status reply as three big-endian 16-bit counters at payload offsets 0,
 * 2 and 4, matching the fixed PDL of 6. Each property reads and writes its own two bytes directly;
 * for example, bytes 00 05 at offset 2 give a LengthMismatch of 5.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.COMMS_STATUS, Min_PDL = 0x06, Max_PDL = 0x06, FormalName = "GET_RESPONSE_COMMS_STATUS", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "45")]
    public class GET_RESPONSE_COMMS_STATUS : RdmPayload
    {
        public GET_RESPONSE_COMMS_STATUS(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_COMMS_STATUS() { }


        [RdmField("Short Messages", ToolTip = "")]
        public ushort ShortMessages
        { get { return this.GetUInt16(0, true); } set { this.SetUInt16(0, value, true); } }


        [RdmField("Length Mismatches", ToolTip = "")]

        public ushort LengthMismatch
        { get { return this.GetUInt16(2, true); } set { this.SetUInt16(2, value, true); } }

        [RdmField("Checksum Fails", ToolTip = "")]

        public ushort ChecksumFail
        { get { return this.GetUInt16(4, true); } set { this.SetUInt16(4, value, true); } }
    }
}
