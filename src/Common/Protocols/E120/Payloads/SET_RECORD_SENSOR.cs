/*
 * Builds or parses a SET RECORD_SENSOR request, whose single byte picks the sensor whose value is
 * recorded. A value of 0xFF covers all sensors.
 */
using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.SET, Constants.RDM_PID.RECORD_SENSOR,
        Min_PDL = 1, Max_PDL = 1,
        FormalName = "SET_SENSOR_VALUE", HelpfulName = "", Description = "", PageNumber = "80")]
    public class SET_RECORD_SENSOR : RdmPayload
    {
        public SET_RECORD_SENSOR(IBuffer packet) : base(packet)
        {
        }

        public SET_RECORD_SENSOR() : base()
        {
        }

        /// <summary>
        /// 255 (0xFF) represents all sensors
        /// </summary>
        [RdmField("Sensor Index", ToolTip = "255 (0xFF) represents all sensors")]
        public byte SensorIndex
        {
            // Byte 0 is the only byte of the payload.
            get => this[0];
            set => this[0] = value;
        }
    }
}
