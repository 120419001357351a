/*
 * Defines the lamp control payloads. Lamp strikes is a four-byte counter, and lamp state and lamp
 * on mode are single bytes; each of the three has GET, GET_RESPONSE, SET and SET_RESPONSE classes.
 * A GET with no data is added for device power cycles. The GET and SET_RESPONSE classes hold no
 * properties, and both of their PDL bounds are 0. The data-carrying classes keep no fields: every
 * property goes straight to the base buffer at offset 0. The response and SET forms of one
 * parameter therefore share a byte layout, and a value can be copied between them.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    /// <summary>
    /// A request with no parameter data; GET_RESPONSE_LAMP_STRIKES below holds the value.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.LAMP_STRIKES, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_LAMP_STRIKES", HelpfulName = "", Description = "", PageNumber = "83")]
    public class GET_LAMP_STRIKES : RdmPayload
    {
        public GET_LAMP_STRIKES(IBuffer packet) : base(packet) { }
        public GET_LAMP_STRIKES() : base() { }

    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.LAMP_STRIKES, Min_PDL = 0x04, Max_PDL = 0x04, FormalName = "GET_RESPONSE_LAMP_STRIKES", HelpfulName = "", Description = "", PageNumber = "83")]
    public class GET_RESPONSE_LAMP_STRIKES : RdmPayload
    {
        public GET_RESPONSE_LAMP_STRIKES(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_LAMP_STRIKES() : base() { }
        /// <summary>
        /// Runs this() before writing, so the base setup happens before LampStrikes writes bytes
        /// 0-3.
        /// </summary>
        public GET_RESPONSE_LAMP_STRIKES(uint lampStrikes) : this()
        {
            LampStrikes = lampStrikes;
        }

        [RdmField("Operational Strikes", ToolTip = "")]
        public uint LampStrikes { get { return GetUInt32(0, true); } set { SetUInt32(0, value, true); } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.LAMP_STRIKES, Min_PDL = 0x04, Max_PDL = 0x04, FormalName = "SET_LAMP_STRIKES", HelpfulName = "", Description = "", PageNumber = "83")]
    public class SET_LAMP_STRIKES : RdmPayload
    {
        public SET_LAMP_STRIKES(IBuffer packet) : base(packet) { }
        public SET_LAMP_STRIKES() : base() { }

        [RdmField("Lamp Strikes", ToolTip = "")]
        public uint LampStrikes { get { return GetUInt32(0, true); } set { SetUInt32(0, value, true); } }
    }

    /// <summary>
    /// Carries nothing, since both PDL bounds are 0.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.LAMP_STRIKES, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_LAMP_STRIKES", HelpfulName = "", Description = "", PageNumber = "83")]
    public class SET_RESPONSE_LAMP_STRIKES : RdmPayload
    {
        public SET_RESPONSE_LAMP_STRIKES(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_LAMP_STRIKES() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.LAMP_STATE, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_LAMP_STATE", HelpfulName = "", Description = "", PageNumber = "84")]
    public class GET_LAMP_STATE : RdmPayload
    {
        public GET_LAMP_STATE(IBuffer packet) : base(packet) { }
        public GET_LAMP_STATE() : base() { }
    }

    /// <summary>
    /// Min_PDL and Max_PDL are both 1, so the response is exactly the state byte.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.LAMP_STATE, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "GET_RESPONSE_LAMP_STATE", HelpfulName = "", Description = "", PageNumber = "84")]
    public class GET_RESPONSE_LAMP_STATE : RdmPayload
    {
        public GET_RESPONSE_LAMP_STATE(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_LAMP_STATE() : base() { }

        [RdmField("Operational State", ToolTip = "See A-8")]
        public byte LampState { get { return this[0]; } set { this[0] = value; } }
    }

    /// <summary>
    /// A one-byte SET: both PDL bounds are 1, so the payload is the state code alone.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.LAMP_STATE, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "SET_LAMP_STATE", HelpfulName = "", Description = "", PageNumber = "84")]
    public class SET_LAMP_STATE : RdmPayload
    {
        public SET_LAMP_STATE(IBuffer packet) : base(packet) { }
        public SET_LAMP_STATE() : base() { }

        [RdmField("Lamp State", ToolTip = "See A-8")]
        public byte LampState { get { return this[0]; } set { this[0] = value; } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.LAMP_STATE, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_LAMP_STATE", HelpfulName = "", Description = "", PageNumber = "84")]
    public class SET_RESPONSE_LAMP_STATE : RdmPayload
    {
        public SET_RESPONSE_LAMP_STATE(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_LAMP_STATE() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.LAMP_ON_MODE, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_LAMP_ON_MODE", HelpfulName = "", Description = "", PageNumber = "85")]
    public class GET_LAMP_ON_MODE : RdmPayload
    {
        public GET_LAMP_ON_MODE(IBuffer packet) : base(packet) { }
        public GET_LAMP_ON_MODE() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.LAMP_ON_MODE, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "GET_RESPONSE_LAMP_ON_MODE", HelpfulName = "", Description = "", PageNumber = "85")]
    public class GET_RESPONSE_LAMP_ON_MODE : RdmPayload
    {
        public GET_RESPONSE_LAMP_ON_MODE(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_LAMP_ON_MODE() : base() { }

        [RdmField("Operational lamp on mode", ToolTip = "See A-9")]
        public byte LampOnMode { get { return this[0]; } set { this[0] = value; } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.LAMP_ON_MODE, Min_PDL = 0x01, Max_PDL = 0x01, FormalName = "SET_LAMP_ON_MODE", HelpfulName = "", Description = "", PageNumber = "85")]
    public class SET_LAMP_ON_MODE : RdmPayload
    {
        public SET_LAMP_ON_MODE(IBuffer packet) : base(packet) { }
        public SET_LAMP_ON_MODE() : base() { }

        [RdmField("Lamp on mode", ToolTip = "See A-9")]
        public byte LampOnMode { get { return this[0]; } set { this[0] = value; } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.LAMP_ON_MODE, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_LAMP_ON_MODE", HelpfulName = "", Description = "", PageNumber = "85")]
    public class SET_RESPONSE_LAMP_ON_MODE : RdmPayload
    {
        public SET_RESPONSE_LAMP_ON_MODE(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_LAMP_ON_MODE() : base() { }
    }

    /// <summary>
    /// A request with no data, since both PDL bounds are 0.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DEVICE_POWER_CYCLES, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_DEVICE_POWER_CYCLES", HelpfulName = "", Description = "", PageNumber = "86")]
    public class GET_DEVICE_POWER_CYCLES : RdmPayload
    {
        public GET_DEVICE_POWER_CYCLES(IBuffer packet) : base(packet) { }
        public GET_DEVICE_POWER_CYCLES() : base() { }
    }
}
