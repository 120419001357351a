/*
 * Defines the GET, GET_RESPONSE, SET and SET_RESPONSE payloads for two counters, device hours and
 * lamp hours. For both counters, GET and SET_RESPONSE carry no data (PDL 0), while GET_RESPONSE
 * and SET carry one four-byte unsigned value at offset 0. Values live only in the base buffer:
 * each property reads through GetUInt32 and writes through SetUInt32, so setting a property
 * changes the payload bytes at once. The device hours classes are marked as not sendable to
 * sub-devices, and the lamp hours classes carry no such flag.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.DEVICE_HOURS, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_DEVICE_HOURS", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "81")]
    public class GET_DEVICE_HOURS : RdmPayload
    {
        public GET_DEVICE_HOURS(IBuffer packet) : base(packet) { }
        public GET_DEVICE_HOURS() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DEVICE_HOURS, Min_PDL = 0x04, Max_PDL = 0x04, FormalName = "GET_RESPONSE_DEVICE_HOURS", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "81")]
    public class GET_RESPONSE_DEVICE_HOURS : RdmPayload
    {
        public GET_RESPONSE_DEVICE_HOURS(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_DEVICE_HOURS() : base() { }
        /// <summary>
        /// Chains to the parameterless constructor first, so the base setup runs before the
        /// property writes bytes 0-3.
        /// </summary>
        public GET_RESPONSE_DEVICE_HOURS(uint deviceHours) : this()
        {
            DeviceHours = deviceHours;
        }

        [RdmField("Operational Hours", ToolTip = "")]
        public uint DeviceHours { get { return GetUInt32(0, true); } set { SetUInt32(0, value, true); } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DEVICE_HOURS, Min_PDL = 0x04, Max_PDL = 0x04, FormalName = "SET_DEVICE_HOURS", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "81")]
    public class SET_DEVICE_HOURS : RdmPayload
    {
        public SET_DEVICE_HOURS(IBuffer packet) : base(packet) { }
        public SET_DEVICE_HOURS() : base() { }

        [RdmField("Operational Hours", ToolTip = "")]
        public uint DeviceHours { get { return GetUInt32(0, true); } set { SetUInt32(0, value, true); } }
    }

    /// <summary>
    /// Has no properties because both PDL bounds are 0.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DEVICE_HOURS, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_DEVICE_HOURS", HelpfulName = "", CanSendToSubDevices = false, Description = "", PageNumber = "81")]
    public class SET_RESPONSE_DEVICE_HOURS : RdmPayload
    {
        public SET_RESPONSE_DEVICE_HOURS(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_DEVICE_HOURS() : base() { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.LAMP_HOURS, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "GET_LAMP_HOURS", HelpfulName = "", Description = "", PageNumber = "82")]
    public class GET_LAMP_HOURS : RdmPayload
    {
        public GET_LAMP_HOURS(IBuffer packet) : base(packet) { }
        public GET_LAMP_HOURS() : base() { }

    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.LAMP_HOURS, Min_PDL = 0x04, Max_PDL = 0x04, FormalName = "GET_RESPONSE_LAMP_HOURS", HelpfulName = "", Description = "", PageNumber = "82")]
    public class GET_RESPONSE_LAMP_HOURS : RdmPayload
    {
        public GET_RESPONSE_LAMP_HOURS(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_LAMP_HOURS() : base() { }
        /// <summary>
        /// Sets LampHours after this() has run, in the same pattern as the device hours
        /// constructor.
        /// </summary>
        public GET_RESPONSE_LAMP_HOURS(uint lampHours) : this()
        {
            LampHours = lampHours;
        }

        [RdmField("Lamp on hours", ToolTip = "")]
        public uint LampHours { get { return GetUInt32(0, true); } set { SetUInt32(0, value, true); } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.LAMP_HOURS, Min_PDL = 0x04, Max_PDL = 0x04, FormalName = "SET_LAMP_HOURS", HelpfulName = "", Description = "", PageNumber = "82")]
    public class SET_LAMP_HOURS : RdmPayload
    {
        public SET_LAMP_HOURS(IBuffer packet) : base(packet) { }
        public SET_LAMP_HOURS() : base() { }

        [RdmField("Lamp on hours", ToolTip = "")]
        public uint LampHours { get { return GetUInt32(0, true); } set { SetUInt32(0, value, true); } }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.LAMP_HOURS, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_LAMP_HOURS", HelpfulName = "", Description = "", PageNumber = "82")]
    public class SET_RESPONSE_LAMP_HOURS : RdmPayload
    {
        public SET_RESPONSE_LAMP_HOURS(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_LAMP_HOURS() : base() { }
    }
}
