using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E120.Payloads
{
    /// <summary>
    /// GET_RESPONSE SENSOR_DEFINITION (page 76)
    /// </summary>
    [RdmPayload(Constants.RDM_COMMAND_CLASS.GET_RESPONSE, Constants.RDM_PID.SENSOR_DEFINITION,
        Min_PDL = 13, Max_PDL = 45,
        FormalName = "GET_RESPONSE_SENSOR_DEFINITION", HelpfulName = "", Description = "", PageNumber = "76")]
    public class GET_RESPONSE_SENSOR_DEFINITION : RdmPayload
    {
        /// <summary>
        /// The layout is 13 fixed bytes (bytes 0-12) followed by a description of up to 32
        /// characters, which gives the PDL range 13 to 45.
        /// </summary>
        public GET_RESPONSE_SENSOR_DEFINITION(IBuffer packet) : base(packet)
        {
        }

        public GET_RESPONSE_SENSOR_DEFINITION() : base()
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
        /// Enumerated value indicating the data type measured. SensorType values are mutually 
        /// exclusive. 
        /// </summary>
        [RdmField("Type", ToolTip = "")]
        public byte Type
        {
            get => this[1];
            set => this[1] = value;
        }

        /// <summary>
        /// Enumerated value indicating the physical units of measure for the sensor. Units values 
        /// are mutually exclusive.
        /// </summary>
        [RdmField("Unit", ToolTip = "")]
        public byte Unit
        {
            get => this[2];
            set => this[2] = value;
        }

        /// <summary>
        /// The SensorUnitPrefix specifies the factor multiple of the sensor unit, e.g. factor = x 106.
        /// </summary>
        [RdmField("Prefix", ToolTip = "")]
        public byte Prefix
        {
            get => this[3];
            set => this[3] = value;
        }

        /// <summary>
        /// A 16-bit signed value which, when combined with the SensorUnitPrefix, represents the 
        /// minimum value the sensor is capable of measuring.
        /// </summary>
        [RdmField("Range Min Value", ToolTip = "")]
        public short RangeMinValue
        {
            // Range and normal limits are big-endian signed 16-bit pairs at offsets 4, 6, 8 and
            // 10.
            get => GetSInt16(4, true);
            set => SetSInt16(4, value, true);
        }

        /// <summary>
        /// A 16-bit signed value which, when combined with the SensorUnitPrefix, represents 
        /// the maximum value the sensor is capable of measuring.
        /// </summary>
        [RdmField("Range Max Value", ToolTip = "")]
        public short RangeMaxValue
        {
            get => GetSInt16(6, true);
            set => SetSInt16(6, value, true);
        }

        /// <summary>
        /// A 16-bit signed value which, when combined with the SensorUnitPrefix, represents the 
        /// minimum value the sensor will measure under normal operating conditions.
        /// </summary>
        [RdmField("Normal Min Value", ToolTip = "")]
        public short NormalMinValue
        {
            get => GetSInt16(8, true);
            set => SetSInt16(8, value, true);
        }

        /// <summary>
        /// A 16-bit signed value which, when combined with the SensorUnitPrefix, represents 
        /// the maximum value the sensor will measure under normal operating conditions.
        /// </summary>
        [RdmField("Normal Max Value", ToolTip = "")]
        public short NormalMaxValue
        {
            get => GetSInt16(10, true);
            set => SetSInt16(10, value, true);
        }

        /// <summary>
        /// Flag indicating whether value recording is supported.
        /// </summary>
        [RdmField("Supports Value Recording")]
        public byte SupportValueRecording
        {
            get => this[12];
            set => this[12] = value;
        }

        /// <summary>
        /// Description string containing up to 32 ASCII characters (not null-terminated).
        /// </summary>
        [RdmField("Description")]
        public string Description
        {
            // The text length is PDL - 13, so a minimal 13 byte payload yields an empty
            // description.
            get => GetString(13, PDL - 13);
            set => SetString(13, PDL - 13, 32, value);
        }
    }
}
