using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.SENSOR_VALUE,
        Min_PDL = 9, Max_PDL = 9,
        FormalName = "GET_RESPONSE_SENSOR_VALUE", HelpfulName = "", Description = "", PageNumber = "78")]
    public class GET_RESPONSE_SENSOR_VALUE : RdmPayload
    {
        /// <summary>
        /// Nine bytes: the index byte plus four big-endian signed 16-bit values at offsets 1, 3, 5
        /// and 7.
        /// </summary>
        public GET_RESPONSE_SENSOR_VALUE(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_SENSOR_VALUE() : base()
        {
        }

        /// <summary>
        /// 0 - 254 (0x00- 0xFE)
        /// </summary>
        [RdmField("Sensor Index", ToolTip = "0-254 (0x00 - 0xFE)")]
        public byte SensorIndex
        {
            get => this[0];
            set => this[0] = value;
        }

        /// <summary>
        /// A 16-bit signed value which, when combined with the SensorUnitPrefix, represents the 
        /// current value the sensor is measuring.
        /// </summary>
        [RdmField("Present Value", ToolTip = "")]
        public short Present
        {
            get => GetSInt16(1, true);
            set => SetSInt16(1, value, true);
        }

        /// <summary>
        /// A 16-bit signed value which, when combined with the SensorUnitPrefix, represents the lowest value the sensor has detected. This value may be reset by setting 
        /// LowestHighestDetectedValues to 0x0000.
        /// </summary>
        [RdmField("Lowest Detected Value", ToolTip = "0x0000 = Unsupported")]
        public short LowestDetected
        {
            get => GetSInt16(3, true);
            set => SetSInt16(3, value, true);
        }

        /// <summary>
        /// A 16-bit signed value which, when combined with the SensorUnitPrefix, represents 
        /// the highest value the sensor has detected. This value may be reset by setting 
        /// LowestHighestDetectedValues to 0x0000.
        /// </summary>
        [RdmField("Highest Detected Value", ToolTip = "0x0000 = Unsupported")]
        public short HighestDetected
        {
            get => GetSInt16(5, true);
            set => SetSInt16(5, value, true);
        }

        /// <summary>
        ///     A 16-bit signed value which, when combined with the SensorUnitPrefix, represents 
        ///     the value recorded by the sensor
        /// </summary>
        [RdmField("Recorded Value", ToolTip = "0x0000 = Unsupported")]
        public short Recorded
        {
            get => GetSInt16(7, true);
            set => SetSInt16(7, value, true);
        }
    }
}
