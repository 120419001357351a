using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    /// <summary>
    /// GET SENSOR_DEFINITION (page 76)
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.SENSOR_DEFINITION,
        Min_PDL = 1, Max_PDL = 1,
        FormalName = "GET_SENSOR_DEFINITION", HelpfulName = "", Description = "", PageNumber = "76")]
    public class GET_SENSOR_DEFINITION : RdmPayload
    {
        public GET_SENSOR_DEFINITION(IBuffer packet) : base(packet)
        {
        }

        public GET_SENSOR_DEFINITION() : base()
        {
        }

        /// <summary>
        /// Convenience constructor that fills the single index byte.
        /// </summary>
        public GET_SENSOR_DEFINITION(byte SensorIndex) : base()
        {
            this.SensorIndex = SensorIndex;
        }

        /// <summary>
        /// Consecutive sensors starting at 0x00. The Responder claims to have a sensor index 
        /// for any index in the range 0x00 to (SENSOR_COUNT - 0x01), even if a sensor of 
        /// that index is not present.  PID SENSOR_DEFINITION returns not present for all sensors.
        /// </summary>
        [RdmField("Sensor Index", ToolTip = "")]
        public byte SensorIndex
        {
            get => this[0];
            set => this[0] = value;
        }
    }
}
