/*
 * Payload classes for DISPLAY_INVERT and DISPLAY_LEVEL, one per command class. GET requests and
 * SET responses carry no data, as their PDL is 0; each GET_RESPONSE holds one byte at offset 0,
 * and each SET class derives from its GET_RESPONSE so the request carries the same single byte
 * through the inherited property.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DISPLAY_INVERT, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_DISPLAY_INVERT", HelpfulName = "", Description = "", PageNumber = "88")]
    public class GET_DISPLAY_INVERT : RdmPayload
    {
        public GET_DISPLAY_INVERT(IBuffer packet) : base(packet) { }
        public GET_DISPLAY_INVERT() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DISPLAY_INVERT, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "GET_RESPONSE_DISPLAY_INVERT", HelpfulName = "", Description = "", PageNumber = "88")]
    public class GET_RESPONSE_DISPLAY_INVERT : RdmPayload
    {
        public GET_RESPONSE_DISPLAY_INVERT(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_DISPLAY_INVERT() : base() { }

        /// <summary>
        /// Byte 0 is passed through as stored: values other than 0, 1 and 2 are neither rejected
        /// nor mapped here, and the attribute's PDL of 1 makes this byte the whole payload.
        /// </summary>
        [RdmField("Display Invert (0 off, 1 on, 2 auto)", ToolTip = "")]
        public byte DisplayInversion { get { return this[(uint)0]; } set { this[(uint)0] = value; } }
    }

    /// <summary>
    /// Adds no fields; the request's byte is the inherited DisplayInversion, so any change to
    /// GET_RESPONSE_DISPLAY_INVERT's layout changes this request too.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DISPLAY_INVERT, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "SET_DISPLAY_INVERT", HelpfulName = "", Description = "", PageNumber = "88")]
    public class SET_DISPLAY_INVERT : GET_RESPONSE_DISPLAY_INVERT
    {
        public SET_DISPLAY_INVERT(IBuffer packet) : base(packet) { }
        public SET_DISPLAY_INVERT() : base() { }
    }

    /// <summary>
    /// Acknowledgement only; the attribute allows no data, so no properties are defined.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DISPLAY_INVERT, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_DISPLAY_INVERT", HelpfulName = "", Description = "", PageNumber = "88")]
    public class SET_RESPONSE_DISPLAY_INVERT : RdmPayload
    {
        public SET_RESPONSE_DISPLAY_INVERT(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_DISPLAY_INVERT() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DISPLAY_LEVEL, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_DISPLAY_LEVEL", HelpfulName = "", Description = "", PageNumber = "89")]
    public class GET_DISPLAY_LEVEL : RdmPayload
    {
        public GET_DISPLAY_LEVEL(IBuffer packet) : base(packet) { }
        public GET_DISPLAY_LEVEL() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DISPLAY_LEVEL, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "GET_RESPONSE_DISPLAY_LEVEL", HelpfulName = "", Description = "", PageNumber = "89")]
    public class GET_RESPONSE_DISPLAY_LEVEL : RdmPayload
    {
        public GET_RESPONSE_DISPLAY_LEVEL(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_DISPLAY_LEVEL() : base() { }

        /// <summary>
        /// The level byte at offset 0 is exposed over its full 0 to 255 range with no scaling or
        /// check here.
        /// </summary>
        [RdmField("Display Level", ToolTip = "")]
        public byte DisplayLevel { get { return this[(uint)0]; } set { this[(uint)0] = value; } }
    }

    /// <summary>
    /// Same inheritance as SET_DISPLAY_INVERT: the requested level is the inherited DisplayLevel at
    /// offset 0.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DISPLAY_LEVEL, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "SET_DISPLAY_LEVEL", HelpfulName = "", Description = "", PageNumber = "89")]
    public class SET_DISPLAY_LEVEL : GET_RESPONSE_DISPLAY_LEVEL
    {
        public SET_DISPLAY_LEVEL(IBuffer packet) : base(packet) { }
        public SET_DISPLAY_LEVEL() : base() { }
    }

    /// <summary>
    /// Like SET_RESPONSE_DISPLAY_INVERT, an empty acknowledgement with PDL 0.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DISPLAY_LEVEL, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_DISPLAY_LEVEL", HelpfulName = "", Description = "", PageNumber = "89")]
    public class SET_RESPONSE_DISPLAY_LEVEL : RdmPayload
    {
        public SET_RESPONSE_DISPLAY_LEVEL(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_DISPLAY_LEVEL() : base() { }
    }
}
