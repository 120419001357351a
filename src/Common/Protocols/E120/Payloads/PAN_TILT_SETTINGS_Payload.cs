/*
 * Defines the request and reply payloads for three on/off fixture settings: pan invert, tilt
 * invert and pan/tilt swap. Each setting has four classes, one per command class. The GET and
 * SET_RESPONSE classes carry no data (PDL 0), while GET_RESPONSE and SET carry a single byte. Each
 * SET class derives from its GET_RESPONSE class, so both read and write the same byte through one
 * pair of properties, while its own attribute tags it with the SET command class. A bool property
 * maps onto that byte as 1 or 0.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    /// <summary>
    /// A GET request names only the PID; a min and max PDL of zero allow no parameter data.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.PAN_INVERT, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_PAN_INVERT", HelpfulName = "", Description = "", PageNumber = "90")]
    public class GET_PAN_INVERT : RdmPayload
    {
        /// <summary>
        /// Wraps a received buffer for parsing; the parameterless form below starts an empty
        /// payload for building a request.
        /// </summary>
        public GET_PAN_INVERT(IBuffer packet) : base(packet) { }
        public GET_PAN_INVERT() : base() { }
    }

    /// <summary>
    /// A min and max PDL of one: the reply holds exactly the one setting byte.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.PAN_INVERT, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "GET_RESPONSE_PAN_INVERT", HelpfulName = "", Description = "", PageNumber = "90")]
    public class GET_RESPONSE_PAN_INVERT : RdmPayload
    {
        public GET_RESPONSE_PAN_INVERT(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_PAN_INVERT() : base() { }
        /// <summary>
        /// Chains to the empty constructor first, so the base buffer exists before the property
        /// setter writes index 0.
        /// </summary>
        public GET_RESPONSE_PAN_INVERT(bool panInversion) : this()
        {
            PanInversion = panInversion;
        }

        /// <summary>
        /// 0 is off, 1 is on; any other value reads as on.
        /// </summary>
        public byte PanInversionRaw { get { return this[(uint)0]; } set { this[(uint)0] = value; } }

        /// <summary>
        /// Reads true for any nonzero byte and writes only 1 or 0, so a received raw value of 2
        /// reads as true and, written back through this property, is stored as 1.
        /// </summary>
        [RdmField("Pan Invert", ToolTip = "")]
        public bool PanInversion { get { return PanInversionRaw != 0; } set { PanInversionRaw = (byte)(value ? 1 : 0); } }
    }

    /// <summary>
    /// Uses the same one-byte layout as the reply, inherited from GET_RESPONSE_PAN_INVERT; only the
    /// attribute differs, giving SET as the command class.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.PAN_INVERT, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "SET_PAN_INVERT", HelpfulName = "", Description = "", PageNumber = "90")]
    public class SET_PAN_INVERT : GET_RESPONSE_PAN_INVERT
    {
        public SET_PAN_INVERT(IBuffer packet) : base(packet) { }
        public SET_PAN_INVERT() : base() { }
        public SET_PAN_INVERT(bool panInversion) : base(panInversion) { }
    }

    /// <summary>
    /// The acknowledgement to a SET carries no data, so it has no properties of its own.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.PAN_INVERT, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_PAN_INVERT", HelpfulName = "", Description = "", PageNumber = "90")]
    public class SET_RESPONSE_PAN_INVERT : RdmPayload
    {
        public SET_RESPONSE_PAN_INVERT(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_PAN_INVERT() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.TILT_INVERT, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_TILT_INVERT", HelpfulName = "", Description = "", PageNumber = "90")]
    public class GET_TILT_INVERT : RdmPayload
    {
        public GET_TILT_INVERT(IBuffer packet) : base(packet) { }
        public GET_TILT_INVERT() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.TILT_INVERT, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "GET_RESPONSE_TILT_INVERT", HelpfulName = "", Description = "", PageNumber = "90")]
    public class GET_RESPONSE_TILT_INVERT : RdmPayload
    {
        public GET_RESPONSE_TILT_INVERT(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_TILT_INVERT() : base() { }
        /// <summary>
        /// As with pan invert, the chained empty constructor must run before TiltInversion is
        /// written.
        /// </summary>
        public GET_RESPONSE_TILT_INVERT(bool tiltInversion) : this()
        {
            TiltInversion = tiltInversion;
        }

        /// <summary>
        /// 0 is off, 1 is on; any other value reads as on.
        /// </summary>
        public byte TiltInversionRaw { get { return this[(uint)0]; } set { this[(uint)0] = value; } }

        [RdmField("Tilt Invert", ToolTip = "")]
        public bool TiltInversion { get { return TiltInversionRaw != 0; } set { TiltInversionRaw = (byte)(value ? 1 : 0); } }
    }

    /// <summary>
    /// Inherits TiltInversion and its raw byte from the GET_RESPONSE class, so a SET and a reply
    /// share one encoding.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.TILT_INVERT, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "SET_TILT_INVERT", HelpfulName = "", Description = "", PageNumber = "90")]
    public class SET_TILT_INVERT : GET_RESPONSE_TILT_INVERT
    {
        public SET_TILT_INVERT(IBuffer packet) : base(packet) { }
        public SET_TILT_INVERT() : base() { }
        public SET_TILT_INVERT(bool tiltInversion) : base(tiltInversion) { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.TILT_INVERT, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_TILT_INVERT", HelpfulName = "", Description = "", PageNumber = "90")]
    public class SET_RESPONSE_TILT_INVERT : RdmPayload
    {
        public SET_RESPONSE_TILT_INVERT(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_TILT_INVERT() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.PAN_TILT_SWAP, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_PAN_TILT_SWAP", HelpfulName = "", Description = "", PageNumber = "91")]
    public class GET_PAN_TILT_SWAP : RdmPayload
    {
        public GET_PAN_TILT_SWAP(IBuffer packet) : base(packet) { }
        public GET_PAN_TILT_SWAP() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.PAN_TILT_SWAP, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "GET_RESPONSE_PAN_TILT_SWAP", HelpfulName = "", Description = "", PageNumber = "91")]
    public class GET_RESPONSE_PAN_TILT_SWAP : RdmPayload
    {
        public GET_RESPONSE_PAN_TILT_SWAP(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_PAN_TILT_SWAP() : base() { }
        /// <summary>
        /// Building with a bool stores 1 for true and 0 for false at index 0.
        /// </summary>
        public GET_RESPONSE_PAN_TILT_SWAP(bool panTiltSwap) : this()
        {
            PanTiltSwap = panTiltSwap;
        }

        /// <summary>
        /// 0 is off, 1 is on; any other value reads as on.
        /// </summary>
        public byte PanTiltSwapRaw { get { return this[(uint)0]; } set { this[(uint)0] = value; } }

        /// <summary>
        /// Only this bool carries RdmField; the raw byte beside it does not.
        /// </summary>
        [RdmField("Pan/Tilt Swap", ToolTip = "")]
        public bool PanTiltSwap { get { return PanTiltSwapRaw != 0; } set { PanTiltSwapRaw = (byte)(value ? 1 : 0); } }
    }

    /// <summary>
    /// Shares the swap byte with its base class; the three constructors only forward to it.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.PAN_TILT_SWAP, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "SET_PAN_TILT_SWAP", HelpfulName = "", Description = "", PageNumber = "91")]
    public class SET_PAN_TILT_SWAP : GET_RESPONSE_PAN_TILT_SWAP
    {
        public SET_PAN_TILT_SWAP(IBuffer packet) : base(packet) { }
        public SET_PAN_TILT_SWAP() : base() { }
        public SET_PAN_TILT_SWAP(bool panTiltSwap) : base(panTiltSwap) { }
    }

    /// <summary>
    /// Has a zero PDL, like the other SET_RESPONSE classes here.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.PAN_TILT_SWAP, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_PAN_TILT_SWAP", HelpfulName = "", Description = "", PageNumber = "91")]
    public class SET_RESPONSE_PAN_TILT_SWAP : RdmPayload
    {
        public SET_RESPONSE_PAN_TILT_SWAP(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_PAN_TILT_SWAP() : base() { }
    }
}
