/*
 * Builds or parses a GET SENSOR_VALUE request, whose single byte selects a sensor. A constructor
 * lets callers set that index in one step.
 */
using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET, Constants.RDM_PID.SENSOR_VALUE,
        Min_PDL = 1, Max_PDL = 1,
        FormalName = "GET_SENSOR_VALUE", HelpfulName = "", Description = "", PageNumber = "78")]
    public class GET_SENSOR_VALUE : RdmPayload
    {
        public GET_SENSOR_VALUE(IBuffer packet) : base(packet)
        {

        }
        public GET_SENSOR_VALUE() : base() { }

        /// <summary>
        /// Creates an empty payload first and then writes the index through the property, so the
        /// byte goes through the same setter used elsewhere.
        /// </summary>
        public GET_SENSOR_VALUE(byte SensorIndex) : base()
        {
            this.SensorIndex = SensorIndex;
        }

        /// <summary>
        /// 255 (0xFF) represents all sensors
        /// </summary>
        [RdmField("Sensor Index", ToolTip = "")]
        public byte SensorIndex
        {
            // Byte 0 is the whole payload, and 0xFF addresses every sensor.
            get => this[0];
            set => this[0] = value;
        }
    }
}
