/*
 * Builds or parses a SET SENSOR_VALUE request, whose single byte selects which sensor's values to
 * reset. A value of 0xFF selects all sensors.
 */
using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.SENSOR_VALUE,
        Min_PDL = 1, Max_PDL = 1,
        FormalName = "SET_SENSOR_VALUE", HelpfulName = "", Description = "", PageNumber = "78")]
    public class SET_SENSOR_VALUE : RdmPayload
    {
        public SET_SENSOR_VALUE(IBuffer packet) : base(packet)
        {
        }

        public SET_SENSOR_VALUE() : base()
        {
        }

        /// <summary>
        /// 255 (0xFF) represents all sensors
        /// </summary>
        [RdmField("Sensor Index", ToolTip = "")]
        public byte SensorIndex
        {
            // Byte 0 is the entire one-byte payload.
            get => this[0];
            set => this[0] = value;
        }
    }
}
