/*
 * Payload classes for IDENTIFY_DEVICE, one per command class, all flagged IsRequired in their
 * attribute. GET_RESPONSE holds a single on/off byte at offset 0, exposed both raw and as a bool;
 * SET_IDENTIFY_DEVICE derives from it so the request reuses that byte, while GET and SET_RESPONSE
 * carry no data.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.IDENTIFY_DEVICE, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_IDENTIFY_DEVICE", HelpfulName = "", Description = "", PageNumber = "93", IsRequired = true)]
    public class GET_IDENTIFY_DEVICE : RdmPayload
    {
        public GET_IDENTIFY_DEVICE(IBuffer packet) : base(packet) { }
        public GET_IDENTIFY_DEVICE() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.IDENTIFY_DEVICE, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "GET_RESPONSE_IDENTIFY_DEVICE", HelpfulName = "", Description = "", PageNumber = "93", IsRequired = true)]
    public class GET_RESPONSE_IDENTIFY_DEVICE : RdmPayload
    {
        public GET_RESPONSE_IDENTIFY_DEVICE(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_IDENTIFY_DEVICE() : base() { }
        /// <summary>
        /// Stores through IsIdentifying, so true becomes 1 and false becomes 0.
        /// </summary>
        public GET_RESPONSE_IDENTIFY_DEVICE(bool isIdentifying) : this()
        {
            IsIdentifying = isIdentifying;
        }

        /// <summary>
        /// 0 is off, 1 is on; any other value reads as on.
        /// </summary>
        public byte IsIdentifyingRaw { get { return this[(uint)0]; } set { this[(uint)0] = value; } }

        /// <summary>
        /// The bool is derived from IsIdentifyingRaw, so a received 2 reads as true and, if written
        /// back through this property, is stored as 1.
        /// </summary>
        [RdmField("Identify", ToolTip = "")]
        public bool IsIdentifying { get { return IsIdentifyingRaw != 0; } set { IsIdentifyingRaw = (byte)(value ? 1 : 0); } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.IDENTIFY_DEVICE, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "SET_IDENTIFY_DEVICE", HelpfulName = "", Description = "", PageNumber = "93", IsRequired = true)]
    public class SET_IDENTIFY_DEVICE : GET_RESPONSE_IDENTIFY_DEVICE
    {
        public SET_IDENTIFY_DEVICE(IBuffer packet) : base(packet) { }
        public SET_IDENTIFY_DEVICE() : base() { }
        /// <summary>
        /// Forwards to the base bool constructor, so SET requests are built the same way as
        /// responses.
        /// </summary>
        public SET_IDENTIFY_DEVICE(bool isIdentifying) : base(isIdentifying) { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.IDENTIFY_DEVICE, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_IDENTIFY_DEVICE", HelpfulName = "", Description = "", PageNumber = "93", IsRequired = true)]
    public class SET_RESPONSE_IDENTIFY_DEVICE : RdmPayload
    {
        public SET_RESPONSE_IDENTIFY_DEVICE(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_IDENTIFY_DEVICE() : base() { }
    }
}
