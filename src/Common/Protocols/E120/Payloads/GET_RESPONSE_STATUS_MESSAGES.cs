/*
 * Models the status messages reply as a run of 9-byte records, up to 25 of them in the 225-byte
 * Max_PDL. StatusMessage exposes the records by index through an IProperty built from a getter, a
 * setter and an index test, which all use the same byte layout.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.STATUS_MESSAGES, Min_PDL = 0, Max_PDL = 9 * 25, CanOverflow = true, FormalName = "GET_RESPONSE_STATUS_MESSAGES", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "48")]
    public class GET_RESPONSE_STATUS_MESSAGES : RdmPayload
    {
        public GET_RESPONSE_STATUS_MESSAGES(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_STATUS_MESSAGES() { }

        /// <summary>
        /// Sizes the payload at nine bytes per message; for example, 3 messages give PDL 27.
        /// ReSetPayload throws if this exceeds the maximum parameter data length.
        /// </summary>
        public GET_RESPONSE_STATUS_MESSAGES(int messageCount) : base((byte)(messageCount * 9)) { }

        public IProperty<RdmStatusMessage> StatusMessage
        {
            get
            {
                return new IProperty<RdmStatusMessage>(index =>
                {
                    // Record n starts at byte n*9: the sub-device is in bytes 0–1, the type in 2,
                    // the message ID in 3–4 and the data values in 5–6 and 7–8. The index test
                    // admits only whole records, so PDL 20 exposes two records and ignores the two
                    // trailing bytes.
                    index *= 9;
                    return new RdmStatusMessage()
                    {
                        SubDevice = this.GetUInt16(index + 0),
                        StatusType = base[index + 2],
                        StatusMessage = this.GetUInt16(index + 3),
                        DataValue1 = this.GetUInt16(index + 5),
                        DataValue2 = this.GetUInt16(index + 7),
                    };
                },
                (index, value) =>
                {
                    index *= 9;
                    this.SetUInt16(index + 0, value.SubDevice);
                    base[index + 2] = value.StatusType;
                    this.SetUInt16(index + 3, value.StatusMessage);
                    this.SetUInt16(index + 5, value.DataValue1);
                    this.SetUInt16(index + 7, value.DataValue2);
                },
                (index) => { return index < (PDL / 9); });
            }
        }
    }

    /// <summary>
    /// Holds one decoded record by value, so changing a copy returned by the getter leaves the
    /// payload untouched until it is passed back to the setter.
    /// </summary>
    public struct RdmStatusMessage
    {
        [RdmField("Sub-Device ID", ToolTip = "")]
        public ushort SubDevice { get; set; }
        [RdmField("StatusType", ToolTip = "")]
        public byte StatusType { get; set; }
        [RdmField("Status Message ID", ToolTip = "0x0000 - 0x7FFF are reserved for publicly defined status messages")]
        public ushort StatusMessage { get; set; }
        [RdmField("Data Value 1", ToolTip = "")]

        public ushort DataValue1 { get; set; }
        [RdmField("Data Value 2", ToolTip = "")]
        public ushort DataValue2 { get; set; }
    }
}
