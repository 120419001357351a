/*
 * Defines the real-time clock payloads: an empty GET request, a seven-byte reply holding the date
 * and time, a SET that reuses the reply's layout by inheritance, and an empty SET acknowledgement.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    /// <summary>
    /// A zero PDL: the request asks for the clock with no data.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.REAL_TIME_CLOCK, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_REAL_TIME_CLOCK", HelpfulName = "", Description = "", PageNumber = "92")]
    public class GET_REAL_TIME_CLOCK : RdmPayload
    {
        public GET_REAL_TIME_CLOCK(IBuffer packet) : base(packet) { }
        public GET_REAL_TIME_CLOCK() : base() { }
    }

    /// <summary>
    /// Year as 16 bits, then month, day, hour, minute and second, one byte each.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.REAL_TIME_CLOCK, Min_PDL = 0x07, Max_PDL = 0x07, FormalName = "GET_RESPONSE_REAL_TIME_CLOCK", HelpfulName = "", Description = "", PageNumber = "92")]
    public class GET_RESPONSE_REAL_TIME_CLOCK : RdmPayload
    {
        public GET_RESPONSE_REAL_TIME_CLOCK(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_REAL_TIME_CLOCK() : base() { }

        /// <summary>
        /// Year fills offsets 0 and 1 through GetUInt16, which is why Month starts at offset 2.
        /// </summary>
        [RdmField("Year", ToolTip = "")]
        public ushort Year { get { return GetUInt16(0); } set { SetUInt16(0, value); } }

        /// <summary>
        /// No field is range-checked: a month of 13 or a second of 99 is stored and read back
        /// unchanged.
        /// </summary>
        [RdmField("Month", ToolTip = "")]
        public byte Month { get { return this[(uint)2]; } set { this[(uint)2] = value; } }

        [RdmField("Day", ToolTip = "")]
        public byte Day { get { return this[(uint)3]; } set { this[(uint)3] = value; } }

        [RdmField("Hour", ToolTip = "")]
        public byte Hour { get { return this[(uint)4]; } set { this[(uint)4] = value; } }

        [RdmField("Minute", ToolTip = "")]
        public byte Minute { get { return this[(uint)5]; } set { this[(uint)5] = value; } }

        /// <summary>
        /// Second at offset 6 is the last byte, so offsets 0 to 6 make up the seven bytes that a
        /// PDL of 0x07 requires.
        /// </summary>
        [RdmField("Second", ToolTip = "")]
        public byte Second { get { return this[(uint)6]; } set { this[(uint)6] = value; } }
    }

    /// <summary>
    /// Setting the clock sends the same seven bytes as the reply, read and written through the
    /// inherited properties.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.REAL_TIME_CLOCK, Min_PDL = 0x07, Max_PDL = 0x07, FormalName = "SET_REAL_TIME_CLOCK", HelpfulName = "", Description = "", PageNumber = "92")]
    public class SET_REAL_TIME_CLOCK : GET_RESPONSE_REAL_TIME_CLOCK
    {
        public SET_REAL_TIME_CLOCK(IBuffer packet) : base(packet) { }
        public SET_REAL_TIME_CLOCK() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.REAL_TIME_CLOCK, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_REAL_TIME_CLOCK", HelpfulName = "", Description = "", PageNumber = "92")]
    public class SET_RESPONSE_REAL_TIME_CLOCK : RdmPayload
    {
        public SET_RESPONSE_REAL_TIME_CLOCK(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_REAL_TIME_CLOCK() : base() { }
    }
}
