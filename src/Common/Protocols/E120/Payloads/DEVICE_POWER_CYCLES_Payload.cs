/*
 * Payload classes for the DEVICE_POWER_CYCLES parameter, one per command class, each tagged with
 * its PDL range. GET_RESPONSE carries a 4-byte count, SET derives from it so a request uses the
 * same layout, and SET_RESPONSE carries no data.
 */
namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.DEVICE_POWER_CYCLES, Min_PDL = 0x04, Max_PDL = 0x04, FormalName = "GET_RESPONSE_DEVICE_POWER_CYCLES", HelpfulName = "", Description = "", PageNumber = "86")]
    public class GET_RESPONSE_DEVICE_POWER_CYCLES : RdmPayload
    {
        public GET_RESPONSE_DEVICE_POWER_CYCLES(IBuffer packet) : base(packet) { }
        public GET_RESPONSE_DEVICE_POWER_CYCLES() : base() { }
        /// <summary>
        /// Builds an empty payload first, then stores the count through the property.
        /// </summary>
        public GET_RESPONSE_DEVICE_POWER_CYCLES(uint powerCycleCount) : this()
        {
            PowerCycleCount = powerCycleCount;
        }

        /// <summary>
        /// Occupies offsets 0 to 3, the whole 4-byte PDL; getter and setter pass the same flag to
        /// GetUInt32 and SetUInt32.
        /// </summary>
        [RdmField("Power Cycles", ToolTip = "")]
        public uint PowerCycleCount { get { return GetUInt32(0, true); } set { SetUInt32(0, value, true); } }
    }

    /// <summary>
    /// Adds no fields: PowerCycleCount is inherited, so SET and GET_RESPONSE share one layout and
    /// differ only in the attribute's command class.
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.DEVICE_POWER_CYCLES, Min_PDL = 0x04, Max_PDL = 0x04, FormalName = "SET_DEVICE_POWER_CYCLES", HelpfulName = "", Description = "", PageNumber = "86")]
    public class SET_DEVICE_POWER_CYCLES : GET_RESPONSE_DEVICE_POWER_CYCLES
    {
        public SET_DEVICE_POWER_CYCLES(IBuffer packet) : base(packet) { }
        public SET_DEVICE_POWER_CYCLES() : base() { }
        public SET_DEVICE_POWER_CYCLES(uint powerCycleCount) : base(powerCycleCount) { }
    }

    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET_RESPONSE, Constants.RDM_PID.DEVICE_POWER_CYCLES, Min_PDL = 0x00, Max_PDL = 0x00, FormalName = "SET_RESPONSE_DEVICE_POWER_CYCLES", HelpfulName = "", Description = "", PageNumber = "86")]
    public class SET_RESPONSE_DEVICE_POWER_CYCLES : RdmPayload
    {
        public SET_RESPONSE_DEVICE_POWER_CYCLES(IBuffer packet) : base(packet) { }
        public SET_RESPONSE_DEVICE_POWER_CYCLES() : base() { }
    }
}
