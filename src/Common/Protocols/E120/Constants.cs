using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Sockets;
using Newtonsoft.Json;

namespace QuataNex.Common.Protocols.E120
{
    /// <summary>
    /// Protocol constants and lookup helpers. Enum member values here are wire codes, so changing a
    /// value or relying on implicit numbering changes what is sent or decoded.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// A 16-bit manufacturer code. In a 48-bit UID the manufacturer code fills the top 16 bits
        /// and the device ID the lower 32.
        /// </summary>
        public const UInt16 QuataNexEstaCode = 0x4F43;

        /// <summary>
        /// Each UID is 6 bytes, so the destination at 2 ends at 7, the source at 8 ends at 13, and
        /// the transaction number lands at 14 (2 + 6 = 8, 8 + 6 = 14).
        /// </summary>
        public const byte RDM_UID_LENGTH = 6;
        /// <summary>
        /// Offsets count from the sub start code as byte 0, so the buffer does not include the
        /// start code byte.
        /// </summary>
        public const UInt32 RDM_PACKET_SUB_START_CODE_OFFSET = 0;            // Byte
        public const UInt32 RDM_PACKET_MESSAGE_LENGTH_OFFSET = 1;            // Byte
        /// <summary>
        /// Multi-byte fields are sent most significant byte first, so these 6 bytes read
        /// big-endian.
        /// </summary>
        public const UInt32 RDM_PACKET_DESTINATION_UID_OFFSET = 2;           // 48 bit integer
        public const UInt32 RDM_PACKET_SOURCE_UID_OFFSET = 8;                // 48 bit integer
        public const UInt32 RDM_PACKET_TRANSACTION_NUMBER_OFFSET = 14;       // Byte
        public const UInt32 RDM_PACKET_PORT_OFFSET = 15;                     // Byte
        /// <summary>
        /// Same byte as the port offset. A request carries the port ID here and a response carries
        /// the response type, so which name applies depends on the command class.
        /// </summary>
        public const UInt32 RDM_PACKET_RESPONSE_TYPE_OFFSET = 15;            // Byte
        public const UInt32 RDM_PACKET_MESSAGE_COUNT_OFFSET = 16;            // Byte
        /// <summary>
        /// Two bytes, 17 and 18, which is why the command class starts at 19.
        /// </summary>
        public const UInt32 RDM_PACKET_SUB_DEVICE_OFFSET = 17;               // 16 bit integer
        /// <summary>
        /// The payload starts at the command class, so command class = payload + 0, PID = payload +
        /// 1, PDL = payload + 3 and parameter data = payload + 4 = 23.
        /// </summary>
        public const UInt32 RDM_PACKET_PAYLOAD_OFFSET = 19;                  // Byte pointer
        public const UInt32 RDM_PACKET_COMMAND_CLASS_OFFSET = 19;            // Byte
        public const UInt32 RDM_PACKET_PID_OFFSET = 20;                      // 16 bit integer
        /// <summary>
        /// The parameter data follows at 23. A message with PDL 0 is therefore 23 bytes, which
        /// matches RDM_MIN_MESSAGE_LENGTH.
        /// </summary>
        public const UInt32 RDM_PACKET_PDL_OFFSET = 22;                      // Byte

        /// <summary>
        /// Start code of the draft form of the protocol, kept apart from the standard start code so
        /// both can be told apart on receive.
        /// </summary>
        public const byte RDM_SC_RDM_DRAFT = 0xF0;
        public const byte RDM_SC_RDM_STD = 0xCC;
        /// <summary>
        /// Value expected in the sub start code byte at offset 0.
        /// </summary>
        public const byte RDM_SC_SUB_MESSAGE = 0x01;

        /// <summary>
        /// Text form of the six 0xFF broadcast bytes as 12 lower-case hex digits. An ordinal string
        /// comparison against it only matches lower-case input.
        /// </summary>
        public const string RDM_GLOBAL_ALL_DEVICES_ID = "0xffffffffffff";
        public const UInt32 RDM_ALL_DEVICES_ID = 0xFFFFFFFF;
        /// <summary>
        /// The 48-bit broadcast UID is this 16-bit high part plus the 32-bit all-ones low part.
        /// </summary>
        public const UInt16 RDM_GLOBAL_ALL_DEVICES_ID_HI = 0xFFFF;
        public const UInt32 RDM_ALL_DEVICES_ID_LO = 0xFFFFFFFF;

        /// <summary>
        /// Held as a byte so it can be compared directly with the single PDL byte at offset 22.
        /// </summary>
        public const byte RDM_MAX_PARAMETER_DATA_LENGTH = 231; //Includes command class & PID but not length.

        /// <summary>
        /// The checksum follows the message. A packet with no parameter data is 23 + 2 = 25 bytes.
        /// </summary>
        public const uint RDM_CHECKSUM_LENGTH = 2;   //Bytes
        public const byte RDM_MIN_MESSAGE_LENGTH = 23; //Bytes
        /// <summary>
        /// Must stay declared above RDM_BROADCAST. Static field initializers run in textual order,
        /// so moving it below would pass null to the RdmUid constructor.
        /// </summary>
        public static readonly byte[] RDM_GLOBAL_ALL_DEVICES_ARRAY = { 0xff,0xff,0xff,0xff,0xff,0xff };

        /// <summary>
        /// Shared static instance built from the six 0xFF bytes above.
        /// </summary>
        public static readonly RdmUid RDM_BROADCAST = new RdmUid(RDM_GLOBAL_ALL_DEVICES_ARRAY);
        /// <summary>
        /// Expressed in TimeSpan/DateTime ticks of 100 ns, so 1 s = 10,000,000. Compare it only
        /// with values in the same tick unit, not with Stopwatch timestamps.
        /// </summary>
        public static readonly long RDM_TIMEOUT = TimeSpan.FromSeconds(1).Ticks;

        /// <summary>
        /// Sub-device 0 addresses the root device itself.
        /// </summary>
        public const UInt16 RDM_ROOT_SUB_DEVICE = 0x0000;
        /// <summary>
        /// 0x0200 = 512, the highest sub-device number.
        /// </summary>
        public const UInt16 RDM_MAX_SUB_DEVICE = 0x0200;
        /// <summary>
        /// All-ones sub-device addresses every sub-device at once. It lies outside the 0..512 range
        /// on purpose.
        /// </summary>
        public const UInt16 RDM_SUB_DEVICE_ALL_CALL = 0xffff;

        /// <summary>
        /// The root and all-call sub-device numbers as an enum.
        /// </summary>
        public enum RDM_DEFINED_SUBDEVICE : UInt16
        {
            ROOT = RDM_ROOT_SUB_DEVICE,
            ALL_SUBDEVICES = RDM_SUB_DEVICE_ALL_CALL
        }

        public static class RDM_ADDRESSING
        {
            public static class SUB_DEVICE_AND_SENSOR
            {
                public const UInt16 ALL_DEVICES = RDM_SUB_DEVICE_ALL_CALL;
            }
        }

        /// <summary>
        /// Sensor number 0xFF addresses all sensors, so real sensor numbers stop at 0xFE.
        /// </summary>
        public const byte RDM_ALL_SENSORS = 0xFF;

        /// <summary>
        /// A discovery response is up to 7 preamble bytes, 1 separator, 12 encoded UID bytes and 4
        /// encoded checksum bytes. With no preamble that is 0 + 1 + 12 + 4 = 17.
        /// </summary>
        public const byte RDM_MIN_DISC_RESPONSE_LENGTH = 17; //Bytes
        /// <summary>
        /// With the full 7-byte preamble: 7 + 1 + 12 + 4 = 24.
        /// </summary>
        public const byte RDM_MAX_DISC_RESPONSE_LENGTH = 24; //Bytes

        /// <summary>
        /// Must stay declared above RdmDefaultSourceUid for the same textual-order reason as the
        /// broadcast array.
        /// </summary>
        public static readonly byte[] RDM_OC_UID = { 0x45, 0x4E, 0x02, 0x06, 0x79, 0x37 };
        /// <summary>
        /// Default source UID used when the caller supplies none.
        /// </summary>
        public static readonly RdmUid RdmDefaultSourceUid = new RdmUid(RDM_OC_UID);


        /// <summary>
        /// The 16-bit control field returned in a mute response. Bits 4–15 are named so a [Flags]
        /// ToString of any received value prints names rather than a bare number.
        /// </summary>
        [Flags]
        public enum RDM_Mute_Response_Control_Field : UInt16
        {
            /// <summary>
            /// No bits active
            /// </summary>
            NoFlags = 0x0,

            /// <summary>
            /// Mnaged proxy device
            /// </summary>
            ManagedProxy = 0x01,

            /// <summary>
            /// Sub device
            /// </summary>
            SubDevice = 0x02,

            /// <summary>
            /// Boot loader device
            /// </summary>
            BootLoader = 0x04,

            /// <summary>
            /// Proxied device
            /// </summary>
            ProxiedDevice = 0x08,

            /// <summary>
            /// Reserved bits. Set bits here must be kept as received, not treated as errors.
            /// </summary>
            ReservedBit4 = 0x10,
            ReservedBit5 = 0x20,
            ReservedBit6 = 0x40,
            ReservedBit7 = 0x80,
            ReservedBit8 = 0x100,
            ReservedBit9 = 0x200,
            ReservedBit10 = 0x400,
            ReservedBit11 = 0x800,
            ReservedBit12 = 0x1000,
            ReservedBit13 = 0x2000,
            ReservedBit14 = 0x4000,
            ReservedBit15 = 0x8000,
        }

        /// <summary>
        /// Every response class is its request class + 1: 0x10→0x11, 0x20→0x21, 0x30→0x31. An odd
        /// value therefore marks a response.
        /// </summary>
        public enum RDM_COMMAND_CLASS : byte
        {
            [Description("Discovery")]
            DISCOVERY = 0x10,
            [Description("Discovery Response")]
            DISCOVERY_RESPONSE = 0x11,
            [Description("Get")]
            GET = 0x20,
            [Description("Get Response")]
            GET_RESPONSE = 0x21,
            [Description("Set")]
            SET = 0x30,
            [Description("Set Response")]
            SET_RESPONSE = 0x31,
        }

        /// <summary>
        /// The request command classes as bytes, to compare with a packet's command class.
        /// </summary>
        public static class RDM_CC
        {
            public const byte GET_COMMAND = (byte)RDM_COMMAND_CLASS.GET;
            public const byte SET_COMMAND = (byte)RDM_COMMAND_CLASS.SET;
        }

        /// <summary>
        /// Read from offset 15, and only in responses.
        /// </summary>
        public enum RDM_RESPONSE_TYPE : byte
        {
            /// <summary>
            /// With ACK the parameter data holds the reply.
            /// </summary>
            ACK = 0x00,
            /// <summary>
            /// The responder will reply later, so the parameter data carries a delay rather than
            /// the reply.
            /// </summary>
            ACK_TIMER = 0x01,
            /// <summary>
            /// The parameter data carries a 16-bit RDM_NACK_REASONS code.
            /// </summary>
            NACK_REASON = 0x02,
            /// <summary>
            /// The reply continues in a further message, so the data must be accumulated until a
            /// plain ACK arrives.
            /// </summary>
            ACK_OVERFLOW = 0x03
        }

        /// <summary>
        /// Bit values: GETSET = GET | SET (0x01 | 0x02 = 0x03), so support can be tested with a
        /// bitwise AND.
        /// </summary>
        public enum RDM_VALID_COMMAND_CLASS : byte
        {
            [Description("PID supports GET only.")]
            GET = 0x01,
            [Description("PID supports SET only.")]
            SET = 0x02,
            [Description("PID supports GET & SET.")]
            GETSET = 0x03,
        }


        /// <summary>
        /// Maximum text lengths in bytes for the string replies named here.
        /// </summary>
        public const int COUNT_DEVICE_MODEL_DESCRIPTION = 32;
        public const int COUNT_MANUFACTURER_LABEL = 32;
        public const int COUNT_DEVICE_LABEL = 32;
        public const int COUNT_SOFTWARE_LABEL = 32;
        public const int COUNT_PERSONALITY_DESCRIPTION = 32;
        public const int COUNT_PERSONALITY_LONG_DESCRIPTION = 64;
        public const int COUNT_SELF_TEST_DESCRIPTION = 32;
        public const int COUNT_SLOT_DESCRIPTION = 8;  //not 32 as we store slot number at beginning 
        public const int COUNT_SENSOR_DESCRIPTION = 32;


        /// <summary>
        /// Not in value order. DRAFT_ members in the 0x7FD0–0x7FEF range duplicate functions that
        /// also have final codes at 0x0800–0x090F. Both must stay, because a device may answer to
        /// either.
        /// </summary>
        public enum RDM_PID : UInt16
        {
            DISC_UNIQUE_BRANCH = 0x0001,
            DISC_MUTE = 0x0002,
            DISC_UN_MUTE = 0x0003,
            PROXIED_DEVICES = 0x0010,
            PROXIED_DEVICE_COUNT = 0x0011,
            COMMS_STATUS = 0x0015,
            QUEUED_MESSAGE = 0x0020,
            STATUS_MESSAGES = 0x0030,
            STATUS_ID_DESCRIPTION = 0x0031,
            CLEAR_STATUS_ID = 0x0032,
            SUB_DEVICE_STATUS_REPORT_THRESHOLD = 0x0033,
            SUPPORTED_PARAMETERS = 0x0050,
            PARAMETER_DESCRIPTION = 0x0051,
            DEVICE_INFO = 0x0060,
            PRODUCT_DETAIL_ID_LIST = 0x0070,
            DEVICE_MODEL_DESCRIPTION = 0x0080,
            MANUFACTURER_LABEL = 0x0081,
            DEVICE_LABEL = 0x0082,
            FACTORY_DEFAULTS = 0x0090,
            LANGUAGE_CAPABILITIES = 0x00A0,
            LANGUAGE = 0x00B0,
            SOFTWARE_VERSION_LABEL = 0x00C0,
            BOOT_SOFTWARE_VERSION_ID = 0x00C1,
            BOOT_SOFTWARE_VERSION_LABEL = 0x00C2,
            DMX_PERSONALITY = 0x00E0,
            DMX_PERSONALITY_DESCRIPTION = 0x00E1,
            DMX_START_ADDRESS = 0x00F0,
            SLOT_INFO = 0x0120,
            SLOT_DESCRIPTION = 0x0121,
            DEFAULT_SLOT_VALUE = 0x0122,
            SENSOR_DEFINITION = 0x0200,
            SENSOR_VALUE = 0x0201,
            RECORD_SENSOR = 0x0202,
            DEVICE_HOURS = 0x0400,
            LAMP_HOURS = 0x0401,
            LAMP_STRIKES = 0x0402,
            LAMP_STATE = 0x0403,
            LAMP_ON_MODE = 0x0404,
            DEVICE_POWER_CYCLES = 0x0405,
            DISPLAY_INVERT = 0x0500,
            DISPLAY_LEVEL = 0x0501,
            PAN_INVERT = 0x0600,
            TILT_INVERT = 0x0601,
            PAN_TILT_SWAP = 0x0602,
            REAL_TIME_CLOCK = 0x0603,
            IDENTIFY_DEVICE = 0x1000,
            RESET_DEVICE = 0x1001,
            POWER_STATE = 0x1010,
            PERFORM_SELFTEST = 0x1020,
            SELF_TEST_DESCRIPTION = 0x1021,
            CAPTURE_PRESET = 0x1030,
            PRESET_PLAYBACK = 0x1031,
            DIMMER_INFO = 0x0340,
            MINIMUM_LEVEL = 0x0341,
            MAXIMUM_LEVEL = 0x0342,
            CURVE = 0x0343,
            CURVE_DESCRIPTION = 0x0344,
            OUTPUT_RESPONSE_TIME = 0x0345,
            OUTPUT_RESPONSE_TIME_DESCRIPTION = 0x0346,
            MODULATION_FREQUENCY = 0x0347,
            MODULATION_FREQUENCY_DESCRIPTION = 0x0348,
            IDENTIFY_MODE = 0x1040,
            PRESET_INFO = 0x1041,
            PRESET_STATUS = 0x1042,
            PRESET_MERGEMODE = 0x1043,
            POWER_ON_SELF_TEST = 0x1044,
            DMX_BLOCK_ADDRESS = 0x0140,
            DMX_FAIL_MODE = 0x0141,
            DMX_STARTUP_MODE = 0x0142,
            BURN_IN = 0x0440,
            LOCK_PIN = 0x0640,
            LOCK_STATE = 0x0641,
            LOCK_STATE_DESCRIPTION = 0x0642,
            LIST_INTERFACES = 0x0700,
            INTERFACE_LABEL = 0x0701,
            INTERFACE_HARDWARE_ADDRESS_TYPE1 = 0x0702,
            IPV4_DHCP_MODE = 0x0703,
            IPV4_ZEROCONF_MODE = 0x0704,
            IPV4_CURRENT_ADDRESS = 0x0705,
            IPV4_STATIC_ADDRESS = 0x0706,
            INTERFACE_RENEW_DHCP = 0x0707,
            INTERFACE_RELEASE_DHCP = 0x0708,
            INTERFACE_APPLY_CONFIGURATION = 0x0709,
            IPV4_DEFAULT_ROUTE = 0x070A,
            DNS_IPV4_NAME_SERVER = 0x070B,
            DNS_HOSTNAME = 0x070C,
            DNS_DOMAIN_NAME = 0x070D,
            /// <summary>
            /// Codes from 0x7201 to 0x720B are listed here as fixed values, so each one must match
            /// exactly what the device uses.
            /// </summary>
            FTC_REQUIREMENTS = 0x7201,
            FTC_INITIATE = 0x7202,
            FTC_STATE = 0x7203,
            FTC_VALIDATE = 0x7204,
            FTC_COMMIT = 0x7205,
            FTC_TRANSFER = 0x7206,
            FTC_CANCEL = 0x7207,
            FTC_CAPABILITIES = 0x7208,
            FTC_FILELIST = 0x7209,
            FTC_FILE_TYPE_DESCRIPTION = 0x720A,
            FTC_FILE_DESCRIPTION = 0x720B,
            DRAFT_ENDPOINT_LIST = 0x7FD3,
            DRAFT_ENDPOINT_LIST_CHANGE = 0x7FEE,
            DRAFT_IDENTIFY_ENDPOINT = 0x7FE9,
            DRAFT_ENDPOINT_TO_UNIVERSE = 0x7FE1,
            DRAFT_RDM_TRAFFIC_ENABLE = 0x7FE2,
            DRAFT_ENDPOINT_MODE = 0x7FE3,
            DRAFT_ENDPOINT_LABEL = 0x7FE4,
            DRAFT_DISCOVERY_STATE = 0x7FE5,
            DRAFT_BACKGROUND_DISCOVERY = 0x7FEA,
            DRAFT_ENDPOINT_TIMING = 0x7FE6,
            DRAFT_ENDPOINT_TIMING_DESCRIPTION = 0x7FE7,
            DRAFT_ENDPOINT_RESPONDER_LIST_CHANGE = 0x7FEB,
            DRAFT_ENDPOINT_RESPONDERS = 0x7FEC,
            DRAFT_BINDING_CONTROL_FIELDS = 0x7FE8,
            DRAFT_BACKGROUND_QUEUED_STATUS_POLICY = 0x7FD0,
            DRAFT_BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION = 0x7FD1,
            ENDPOINT_LIST = 0x0900,
            ENDPOINT_LIST_CHANGE = 0x0901,
            IDENTIFY_ENDPOINT = 0x0902,
            ENDPOINT_TO_UNIVERSE = 0x0903,
            ENDPOINT_MODE = 0x0904,
            ENDPOINT_LABEL = 0x0905,
            RDM_TRAFFIC_ENABLE = 0x0906,
            DISCOVERY_STATE = 0x0907,
            BACKGROUND_DISCOVERY = 0x0908,
            ENDPOINT_TIMING = 0x0909,
            ENDPOINT_TIMING_DESCRIPTION = 0x090A,
            ENDPOINT_RESPONDERS = 0x090B,
            ENDPOINT_RESPONDER_LIST_CHANGE = 0x090C,
            BINDING_CONTROL_FIELDS = 0x090D,
            BACKGROUND_QUEUED_STATUS_POLICY = 0x090E,
            BACKGROUND_QUEUED_STATUS_POLICY_DESCRIPTION = 0x090F,
            DRAFT_COMPONENT_SCOPE = 0x7FEF,
            DRAFT_BROKER_STATIC_CONFIG_IPV4 = 0x7FD2,
            DRAFT_BROKER_STATIC_CONFIG_IPV6 = 0x7FD5,
            DRAFT_SEARCH_DOMAIN = 0x7FE0,
            DRAFT_TCP_COMMS_STATUS = 0x7FED,
            COMPONENT_SCOPE = 0x0800,
            SEARCH_DOMAIN = 0x0801,
            TCP_COMMS_STATUS = 0x0802,
            BROKER_STATUS = 0x0803,

        }
        /// <summary>
        /// Implicit values from 0 in declaration order. Inserting or reordering members renumbers
        /// every state after that point.
        /// </summary>
        public enum RDMProcessorStates
        {
            FlagSetStart,
            FlagSetSubStart,
            FlagSetSubLocate,
            FlagSetLocate,
            FlagSetPers,
            FlagSetDeviceLabel,
            FlagSetDisplayLevel,

            FlagGetPers,
            FlagGetSubs,
            FlagGetModel,
            FlagGetStart,
            FlagGetFoot,
            FlagGetRdmSub,
            FlagGetSubFoot,
            FlagGetSupported,
            FlagGetSubSupported,
            FlagGetDeviceLabel,
            FlagGetManufacturer,
            FlagGetSoftwareVersion,
            FlagGetSubStart,
            FlagGetDeviceHours,
            FlagGetLampHours,
            FlagGetLampStrikes,
            FlagGetDeviceId,
            FlagGetSensorCount,
            FlagGetSensorDescription,
            FlagGetSensorValue,
            FlagGetPersDescription,
            FlagGetPoll,
            /// <summary>
            /// Equals the number of states above it, here 7 + 22 = 29. New states must go above
            /// this line to keep that true.
            /// </summary>
            FlagMax,
        };

        /// <summary>
        /// Each _TAB member sits 8 after its base member, for example MAX_NORMAL = 4 and
        /// MAX_NORMAL_TAB = 12. Adding a member to only one half breaks that offset.
        /// </summary>
        public enum RDMSensorProcessorStates
        {
            VALUE,
            MIN_RANGE,
            MAX_RANGE,
            MIN_NORMAL,
            MAX_NORMAL,
            MIN_RECORDED,
            MAX_RECORDED,
            RECORDED,
            VALUE_TAB,
            MIN_RANGE_TAB,
            MAX_RANGE_TAB,
            MIN_NORMAL_TAB,
            MAX_NORMAL_TAB,
            MIN_RECORDED_TAB,
            MAX_RECORDED_TAB,
            RECORDED_TAB
        };

        /// <summary>
        /// One-byte data type codes, in value order from 0x00 to 0x08.
        /// </summary>
        public enum RDM_DATA_TYPES : byte
        {
            [Description("Data type not defined")]
            NOT_DEFINED = 0X00,
            [Description("Data is bit packed")]
            BIT_FIELD = 0X01,
            [Description("Data is a string")]
            ASCII = 0X02,
            [Description("Data is an array of unsigned bytes")]
            UNSIGNED_BYTE = 0X03,
            [Description("Data is an array of signed bytes")]
            SIGNED_BYTE = 0X04,
            [Description("Data is an array of unsigned 16-bit words")]
            UNSIGNED_WORD = 0X05,
            [Description("Data is an array of signed 16-bit words")]
            SIGNED_WORD = 0X06,
            [Description("Data is an array of unsigned 32-bit words")]
            UNSIGNED_DWORD = 0X07,
            [Description("Data is an array of signed 32-bit words")]
            SIGNED_DWORD = 0X08
        };


        /// <summary>
        /// The values jump from 0x04 to 0x7F for LAMP_ERROR, so range checks cannot assume the
        /// codes are contiguous.
        /// </summary>
        public enum RDM_LAMP : byte
        {
            [Description("Lamp off")]
            LAMP_OFF = 0x00,
            [Description("Lamp on")]
            LAMP_ON = 0x01,
            [Description("Lamp strike")]
            LAMP_STRIKE = 0x02,
            [Description("Standby")]
            LAMP_STANDBY = 0x03,
            [Description("Lamp is not present")]
            LAMP_NOT_PRESENT = 0x04,
            [Description("Lamp error")]
            LAMP_ERROR = 0x7F
        };

        /// <summary>
        /// Values 0 to 3 are wire codes, so the declared numbers must not change.
        /// </summary>
        public enum RDM_LAMP_ON_MODE : byte
        {
            OFF = 0,  /* Lamp off */
            DMX = 1,    /* Lamp DMX */
            ON = 2,    /* Lamp on */
            AFTER_CAL = 3  /* Lamp on after power is removed and reapplied */
        };

        /// <summary>
        /// NORMAL is 0xFF, not 0x03, so code that compares or loops over states must not assume the
        /// values are contiguous.
        /// </summary>
        public enum RDM_POWER_STATE : byte
        {
            FULL_OFF = 0x00,
            SHUTDOWN = 0x01,
            STANDBY = 0x02,
            NORMAL = 0xFF,
        };

        /// <summary>
        /// Implicit values follow declaration order, 0x00 to 0x20. Inserting a member shifts every
        /// later code off its wire value. Only OTHER is pinned, at 0x7F.
        /// </summary>
        public enum RDM_SENSOR_TYPES : byte
        {
            TEMPERATURE,             //0x00
            VOLTAGE,                 //0x01
            CURRENT,                 //0x02
            FREQUENCY,               //0x03
            RESISTANCE,              //0x04
            POWER,                   //0x05
            MASS,                    //0x06
            LENGTH,                  //0x07
            AREA,                    //0x08
            VOLUME,                  //0x09
            DENSITY,                 //0x0A
            VELOCITY,                //0x0B
            ACCELERATION,            //0x0C
            FORCE,                   //0x0D
            ENERGY,                  //0x0E
            PRESSURE,                //0x0F
            TIME,                    //0x10
            ANGLE,                   //0x11
            POSITION_X,              //0x12
            POSITION_Y,              //0x13
            POSITION_Z,              //0x14
            ANGULAR_VELOCITY,        //0x15
            LUMINOUS_INTENSITY,      //0x16
            LUMINOUS_FLUX,           //0x17
            ILLUMINANCE,             //0x18
            CHROMINANCE_RED,         //0x19
            CHROMINANCE_GREEN,       //0x1A
            CHROMINANCE_BLUE,        //0x1B
            CONTACTS,                //0x1C
            MEMORY,                  //0x1D
            ITEMS,                   //0x1E
            HUMIDITY,                //0x1F
            COUNTER_16BIT,           //0x20
            OTHER = 0x7F
        };

        /// <summary>
        /// Implicit values, 0x00 to 0x1C, follow declaration order, so new units may only be
        /// appended.
        /// </summary>
        public enum RDM_SENSOR_UNITS : byte
        {
            NONE,             //0x00
            CENTIGRADE,       //0x01
            VOLTS_DC,         //0x02
            VOLTS_AC_PEAK,    //0x03
            VOLTS_AC_RMS,     //0x04
            AMPERE_DC,        //0x05
            AMPERE_AC_PEAK,   //0x06
            AMPERE_AC_RMS,    //0x07
            HERTZ,            //0x08
            OHMS,             //0x09
            WATT,             //0x0A
            KILOGRAM,         //0x0B
            METRES,           //0x0C
            METRES2,          //0x0D
            METRES3,          //0x0E
            KG_PER_M3,        //0x0F
            METRES_PER_SECOND,//0x10
            METRES_PER_SECOND2,//0x11
            NEWTON,           //0x12
            JOULE,            //0x13
            PASCAL,           //0x14
            SECOND,           //0x15
            DEGREE,           //0x16
            STERADIAN,        //0x17
            CANDELA,          //0x18
            LUMEN,            //0x19
            LUX,              //0x1A
            IRE,              //0x1B
            BYTE              //0x1C
        };

        /// <summary>
        /// BAD1 to BAD6 fill 0x0B–0x10 so that DECA lands at 0x11. Removing or reordering them
        /// shifts every multiplying prefix.
        /// </summary>
        public enum RDM_SENSOR_PREFIX : byte
        {
            NONE,                   //0x00
            DECI,                   //0x01
            CENTI,                  //0x02
            MILLI,                  //0x03
            MICRO,                  //0x04
            NANO,                   //0x05
            PICO,                   //0x06
            FEMPTO,                 //0x07
            ATTO,                   //0x08
            ZEPTO,                  //0x09
            YOCTO,                  //0x0A
            BAD1,                   //0x0B
            BAD2,                   //0x0C
            BAD3,                   //0x0D
            BAD4,                   //0x0E
            BAD5,                   //0x0F
            BAD6,                   //0x10
            DECA,                   //0x11
            HECTO,                  //0x12
            KILO,                   //0x13
            MEGA,                   //0x14
            GIGA,                   //0x15
            TERRA,                  //0x16
            PETA,                   //0x17
            EXA,                    //0x18
            ZETTA,                  //0x19
            YOTTA,                  //0x1A
        };

        /// <summary>
        /// The high byte is the category and the low byte the subtype. Low byte 0x00 is the
        /// category default and 0xFF its "other" value. GetProductCategoryString splits codes the
        /// same way.
        /// </summary>
        public enum RDM_PRODUCT_CATEGORIES : UInt16
        {
            PRODUCT_CATEGORY_NOT_DECLARED = 0x0000,	//0x0000

            FIXTURE = 0x0100,					//		0x0100	Default value: undeclared fixture.

            FIXTURE_FIXED = 0x0101,				//		0x0101
            FIXTURE_MOVING_YOKE = 0x0102,			//		0x0102
            FIXTURE_MOVING_MIRROR = 0x0103,		//		0x0103
            FIXTURE_OTHER = 0x01ff,				//		0x01FF	Other fixture.

            FIXTURE_ACCESSORY = 0x0200,            //		0x0200	Default value: other fixture accessory.

            FIXTURE_ACCESSORY_COLOR = 0x0201,		//		0x0201	Scrollers / Colour Changers
            FIXTURE_ACCESSORY_YOKE = 0x0202,		//		0x0202	Yoke add - on
            FIXTURE_ACCESSORY_MIRROR = 0x0203,		//		0x0203	Moving mirror add - on
            FIXTURE_ACCESSORY_EFFECT = 0x0204,		//		0x0204	Effect Discs
            FIXTURE_ACCESSORY_BEAM = 0x0205,		//		0x0205	Gobo Rotators / Iris / Shutters / Dousers Beam modifiers.
            FIXTURE_ACCESSORY_OTHER = 0x02ff,		//		0x02FF	Other fixture accessory.

            PROJECTOR = 0x0300,					//		0x0300	Default value: other projector device.

            PROJECTOR_FIXED = 0x0301,				//		0x0301
            PROJECTOR_MOVING_YOKE = 0x0302,		//		0x0302
            PROJECTOR_MOVING_MIRROR = 0x0303,		//		0x0303
            PROJECTOR_OTHER = 0x03ff,				//		0x03FF	Other projector device.

            ATMOSPHERIC = 0x0400,					//		0x0400	Default value: other atmospheric effect device or fixture.

            ATMOSPHERIC_EFFECT = 0x0401,			//		0x0401	Fogger / Hazer / Flame, etc.
            ATMOSPHERIC_PYRO = 0x0402,			//		0x0402	Pyrotechnic
            ATMOSPHERIC_OTHER = 0x04ff,			//		0x04FF	Other atmospheric effect device or fixture.

            DIMMER = 0x0500,						//		0x0500	Default value: other dimmer device or other accessory.

            DIMMER_AC_INCANDESCENT = 0x0501,		//		0x0501	AC > 50VAC
            DIMMER_AC_FLUORESCENT = 0x0502,		//		0x0502	AC Fluorescent
            DIMMER_AC_COLDCATHODE = 0x0503,		//		0x0503	High Voltage outputs such as Neon or other cold cathode.
            DIMMER_AC_NONDIM = 0x0504,				//		0x0504	Non-Dim module in dimmer rack.
            DIMMER_AC_ELV = 0x0505,				//		0x0505	AC <= 50V such as 12/24V AC Low voltage lamps.
            DIMMER_AC_OTHER = 0x0506,				//		0x0506	AC dimmer
            DIMMER_DC_LEVEL = 0x0507,				//		0x0507	Variable DC level output
            DIMMER_DC_PWM = 0x0508,				//		0x0508	Chopped (PWM) output.
            DIMMER_CS_LED = 0x0509,				//		0x0509	Specialized LED dimmer.
            DIMMER_OTHER = 0x05ff,				//		0x05FF	Other dimmer or accessory device.

            POWER = 0x0600,						//		0x0600	Default value: other power accessory.

            POWER_CONTROL = 0x0601,				//		0x0601	Contactor racks, other forms of Power Controllers.
            POWER_SOURCE = 0x0602,				//		0x0602	Generators
            POWER_OTHER = 0x06ff,					//		0x06FF	Other power device.

            SCENIC = 0x0700,						//		0x0700	Default value: other scenic drive effect device.

            SCENIC_DRIVE = 0x0701,				//		0x0701	Rotators / Kabuki drops, etc.
            SCENIC_OTHER = 0x07ff,				//		0x07FF	Other scenic drive effect device.

            DATA = 0x0800,							//		0x0800	Default value: other data distribution or conversion device.

            DATA_DISTRIBUTION = 0x0801,			//		0x0801	Splitters / repeaters / data patch / Ethernet products used to distribute DMX universes.
            DATA_CONVERSION = 0x0802,				//		0x0802	Protocol Conversion analogue decoders.
            DATA_OTHER = 0x08ff,					//		0x08FF	Other data distribution or conversion device.

            AV = 0x0900,								//		0x0900	Default value: other audio or video device or accessory.

            AV_AUDIO = 0x0901,						//		0x0901	Audio controller or device.
            AV_VIDEO = 0x0902,						//		0x0902	Video controller or display device.
            AV_OTHER = 0x09ff,						//		0x09FF	Other audio or video device or accessory.

            MONITOR = 0x0a00,						//		0x0A00	Default value: other parameter monitoring device.

            MONITOR_ACLINEPOWER = 0x0a01,			//		0x0A01	Product that monitors AC line voltage, current or power.
            MONITOR_DCPOWER = 0x0a02,				//		0x0A02	Product that monitors DC line voltage, current or power.
            MONITOR_ENVIRONMENTAL = 0x0a03,		//		0x0A03	Temperature or other environmental parameter.
            MONITOR_OTHER = 0x0aff,				//		0x0AFF	Other parameter monitoring device.

            CONTROL = 0x7000,						//		0x7000	Default value: other control or backup device.

            CONTROL_CONTROLLER = 0x7001,			//		0x7001	Controller
            CONTROL_BACKUPDEVICE = 0x7002,        //		0x7002	Backup device
            CONTROL_OTHER = 0x70ff,				//		0x70FF	Other controller or backup device.

            TEST = 0x7100,							//		0x7100	Default value: other test device.

            TEST_EQUIPMENT = 0x7101,				//		0x7101	Disco lights, etc.
            TEST_EQUIPMENT_OTHER = 0x71ff,		//		0x71FF	Other test device.

            OTHER = 0x7fff,						//		0x7FFF	Miscellaneous

        };

        /// <summary>
        /// Only the first three members carry a Description attribute.
        /// </summary>
        public enum RDM_PRODUCT_DETAIL : UInt16
        {
            [Description("Not Declared")]
            NOT_DECLARED = 0x0000,			//				0x0000	Default value: not declared.

            [Description("Arc")]
            ARC = 0x0001,				//				0x0001	
            [Description("Metal Halide")]
            METAL_HALIDE = 0x0002,			//				0x0002
            INCANDESCENT = 0x0003,			//				0x0003
            LED = 0x0004,					//				0x0004
            FLUROESCENT = 0x0005,			//				0x0005
            COLDCATHODE = 0x0006,			//				0x0006
            ELECTROLUMINESCENT = 0x0007,	//				0x0007
            LASER = 0x0008,			//				0x0008	Laser based projector device defined by ANSI E1.3.
            FLASHTUBE = 0x0009,			//				0x0009

            COLORSCROLLER = 0x0100,			//				0x0100	Basic mechanical colour scroller device.
            COLORWHEEL = 0x0101,			//				0x0101	Colour wheel with multiple colours and vias.
            COLORCHANGE = 0x0102,			//				0x0102	Positional colour mixing device.
            IRIS_DOUSER = 0x0103,			//				0x0103	Device that is used to control the size of the beam.
            DIMMING_SHUTTER = 0x0104,		//				0x0104
            PROFILE_SHUTTER = 0x0105,		//				0x0105
            BARNDOOR_SHUTTER = 0x0106,		//				0x0106
            EFFECTS_DISC = 0x0107,			//				0x0107	Effects wheel with gobos, prisms or other effects.
            GOBO_ROTATOR = 0x0108,			//				0x0108	Gobo rotator used on Iris assemblies.

            VIDEO = 0x0200,					//				0x0200	Projector device designed for motion-picture content.
            SLIDE = 0x0201,					//				0x0201	Projector device designed for slide content.
            FILM = 0x0202,					//				0x0202	Projector device designed for edge-printed content such as 35mm motion-picture or 16mm motion-picture.
            OILWHEEL = 0x0203,				//				0x0203	Projector device using oil-wheel devices.
            LCDGATE = 0x0204,				//				0x0204	Projector device using LCD panels blocking an arc lamp.

            FOGGER_GLYCOL = 0x0300,			//				0x0300	Smoke machine using glycol-based fluid.
            FOGGER_MINERALOIL = 0x0301,		//				0x0301	Smoke machine using mineral oil-based fluid.
            FOGGER_WATER = 0x0302,			//				0x0302
            C02 = 0x0303,					//				0x0303
            LN2 = 0x0304,					//				0x0304
            BUBBLE = 0x0305,				//				0x0305
            FLAME_PROPANE = 0x0306,		//				0x0306
            FLAME_OTHER = 0x0307,			//				0x0307
            OLEFACTORY_STIMULATOR = 0x0308,//				0x0308
            SNOW = 0x0309,					//				0x0309
            WATER_JET = 0x030a,			//				0x030A
            WIND = 0x030b,					//				0x030B
            CONFETTI = 0x030c,				//				0x030C
            HAZARD = 0x030d,				//				0x030D
            PHASE_CONTROL = 0x0400,		//				0x0400	Dimmer where a Phase-Cut (Forward phase) technique is used.
            REVERSE_PHASE_CONTROL = 0x0401, //				0x0401	Dimmer where a Phase-Cut (Reversed phase) technique is used.
            SINE = 0x0402,					//				0x0402
            PWM = 0x0403,					//				0x0403
            DC = 0x0404,					//				0x0404
            HFBALLAST = 0x0405,			//				0x0405
            HFHV_NEONBALLAST = 0x0406,		//				0x0406
            HFHV_EL = 0x0407,				//				0x0407
            MHR_BALLAST = 0x0408,			//				0x0408
            BITANGLE_MODULATION = 0x0409,	//				0x0409
            FREQUENCY_MODULATION = 0x040a, //				0x040A
            HIGHFREQUENCY_12V = 0x040b,	//				0x040B
            RELAY_MECHANICAL = 0x040c,		//				0x040C
            RELAY_ELECTRONIC = 0x040d,		//				0x040D
            SWITCH_ELECTRONIC = 0x040e,	//				0x040E
            CONTACTOR = 0x040f,			//				0x040F
            MIRRORBALL_ROTATOR = 0x0500,	//				0x0500
            OTHER_ROTATOR = 0x0501,		//				0x0501
            KABUKI_DROP = 0x0502,			//				0x0502
            CURTAIN = 0x0503,				//				0x0503
            LINESET = 0x0504,				//				0x0504
            MOTOR_CONTROL = 0x0505,		//				0x0505
            DAMPER_CONTROL = 0x0506,		//				0x0506
            SPLITTER = 0x0600,				//				0x0600
            ETHERNET_NODE = 0x0601,		//				0x0601
            MERGE = 0x0602,				//				0x0602
            DATAPATCH = 0x0603,			//				0x0603
            WIRELESS_LINK = 0x0604,		//				0x0604
            PROTOCOL_CONVERTOR = 0x0701,	//				0x0701
            ANALOG_DEMULTIPLEX = 0x0702,	//				0x0702
            ANALOG_MULTIPLEX = 0x0703,		//				0x0703
            SWITCH_PANEL = 0x0704,			//				0x0704
            ROUTER = 0x0800,				//				0x0800
            FADER = 0x0801,				//				0x0801
            MIXER = 0x0802,				//				0x0802
            CHANGEOVER_MANUAL = 0x0900,	//				0x0900
            CHANGEOVER_AUTO = 0x0901,		//				0x0901
            TEST = 0x0902,					//				0x0902
            GFI_RCD = 0x0a00,				//				0x0A00
            BATTERY = 0x0a01,				//				0x0A01
            CONTROLLABLE_BREAKER = 0x0a02, //				0x0A02
            OTHER = 0x7fff					//				0x7FFF	Miscellaneous
        };

        /// <summary>
        /// A 16-bit code carried in the parameter data when the response type is NACK_REASON.
        /// </summary>
        public enum RDM_NACK_REASONS : UInt16
        {
            // 0x0000 Responder unable to parse request
            [Description("The responder cannot comply with request because the message is not implemented in responder.")]
            UNKNOWN_PID = 0x0000,

            // 0x0001 Responder unable to parse request
            [Description("The responder cannot interpret request as controller data was not formatted correctly.")]
            FORMAT_ERROR = 0x0001,

            // 0x0002 Responder unable to parse request
            [Description("The responder cannot comply due to an internal hardware fault.")]
            HARDWARE_FAULT = 0x0002,

            // 0x0003 Proxy rejecting request
            [Description("Proxy is not the RDM line master and cannot comply with message.")]
            PROXY_REJECT = 0x0003,

            // 0x0004 SET Command specific
            [Description("SET Command normally allowed but being blocked currently.")]
            WRITE_PROTECT = 0x0004,

            // 0x0005 Not valid for Command Class attempted. May be used where GET allowed but SET is not supported.
            [Description("Not valid for Command Class attempted. May be used where GET allowed but SET is not supported.")]
            UNSUPPORTED_COMMAND_CLASS = 0x0005,

            // 0x0006 Value for given Parameter out of allowable range or not supported
            [Description("Value for given Parameter out of allowable range or not supported.")]
            DATA_OUT_OF_RANGE = 0x0006,

            // 0x0007 Buffer or Queue space currently has no free space to store data.
            [Description("Buffer or Queue space currently has no free space to store data.")]
            BUFFER_FULL = 0x0007,

            // 0x0008 Incoming message exceeds buffer capacity.
            [Description("Incoming message exceeds buffer capacity.")]
            UNSUPPORTED_PACKET_SIZE = 0x0008,

            // 0x0009 Sub-Device is out of range or unknown.
            [Description("Sub-Device is out of range or unknown.")]
            SUB_DEVICE_OUT_OF_RANGE = 0x0009,

            // 0x000A Responder buffer is full and can not store any more Queued Message or Status Message responses.
            [Description("The proxy buffer is full and can not store any more Queued Message or Status Message responses.")]
            PROXY_BUFFER_FULL = 0x000a,

            // 0x000B Responder received parameters ok, but cannot take requested action at this time.
            [Description("The parameter data is valid but the SET operation cannot be performed with the current configuration.")]
            ACTION_NOT_SUPPORTED = 0x000b,

            // 0x000C Responder support multiple outliers. This NACK reason code indicates that the supplied port ID is not valid.
            [Description("The specified endpoint is invalid.")]
            ENDPOINT_NUMBER_INVALID = 0x000c,

            // 0x000D Responder support multiple outliers. This NACK reason code indicates that the supplied endpoint is in the wrong mode to support the requested action.
            [Description("The specified endpoint is in invalid Endpoint Mode for the requested action.")]
            INVALID_ENDPOINT_MODE = 0x000d,

            // 0x000E Responder does not recognize the supplied UID
            [Description("The specified UID is not recognized.")]
            UNKNOWN_UID = 0x000e,

            // 0x000F Responder is not participating in the supplied Scope
            [Description("The Component is not participating in the given Scope.")]
            UNKNOWN_SCOPE = 0x000f,

            // 0x0010 Responder does not recognize the supplied Static Configuration Type
            [Description("The Static Config Type provided is invalid.")]
            INVALID_STATIC_CONFIG_TYPE = 0x0010,

            // 0x0011 Responder does not recognize the supplied IPv4 Address        
            [Description("The IPv4 Address provided is invalid.")]
            INVALID_IPV4_ADDRESS = 0x0011,

            // 0x0012 Responder does not recognize the supplied IPv6 Address
            [Description("The IPv6 Address provided is invalid.")]
            INVALID_IPV6_ADDRESS = 0x0012,

            // 0x0013 Responder does not recognize the supplied Port value
            [Description("The transport layer port provided is invalid.")]
            INVALID_PORT = 0x0013
        };

        /// <summary>
        /// One-byte status codes, 0x00 to 0x02.
        /// </summary>
        public enum DHCPMode : byte
        {
            [Description("The IP address was not obtained via DHCP.")]
            STATUS_INACTIVE = 0x00,
            [Description("The IP address was obtained via DHCP.")]
            STATUS_ACTIVE = 0x01,
            [Description("The system cannot determine if the address was obtained via DHCP.")]
            STATUS_UNKNOWN = 0x02
        };

        /// <summary>
        /// The high byte groups slots by function: 0x00xx intensity, 0x01xx position, 0x02xx
        /// colour, 0x03xx wheels, 0x04xx beam, 0x05xx control. 0xFFFF marks a slot with no
        /// definition.
        /// </summary>
        public enum RDM_SLOT_ID_DEFINITION : UInt16
        {
            [Description("Intensity")]
            SD_INTENSITY = 0x0001,
            [Description("Intensity Master")]
            SD_INTENSITY_MASTER = 0x0002,

            [Description("Pan")]
            SD_PAN = 0x0101,
            [Description("Tilt")]
            SD_TILT = 0x0102,

            [Description("Colour Wheel")]
            SD_COLOR_WHEEL = 0x0201,
            [Description("Subtractive Colour Mixer – Cyan/Blue")]
            SD_COLOR_SUB_CYAN = 0x0202,
            [Description("Subtractive Colour Mixer – Yellow/Amber")]
            SD_COLOR_SUB_YELLOW = 0x0203,
            [Description("Subtractive Colour Mixer - Magenta")]
            SD_COLOR_SUB_MAGENTA = 0x0204,
            [Description("Additive Colour Mixer - Red")]
            SD_COLOR_ADD_RED = 0x0205,
            [Description("Additive Colour Mixer - Green")]
            SD_COLOR_ADD_GREEN = 0x0206,
            [Description("Additive Colour Mixer - Blue")]
            SD_COLOR_ADD_BLUE = 0x0207,
            [Description("Colour Temperature Correction")]
            SD_COLOR_CORRECTION = 0x0208,
            [Description("Colour Scroll")]
            SD_COLOR_SCROLL = 0x0209,
            [Description("Colour Semaphore")]
            SD_COLOR_SEMAPHORE = 0x0210,
            [Description("Additive Colour Mixer - Amber")]
            SD_COLOR_ADD_AMBER = 0x0211,
            [Description("Additive Colour Mixer - White")]
            SD_COLOR_ADD_WHITE = 0x0212,
            [Description("Additive Colour Mixer - Warm White")]
            SD_COLOR_ADD_WARM_WHITE = 0x0213,
            [Description("Additive Colour Mixer - Cool White")]
            SD_COLOR_ADD_COOL_WHITE = 0x0214,
            [Description("Subtractive Colour Mixer - UV")]
            SD_COLOR_SUB_UV = 0x0215,
            [Description("Hue")]
            SD_COLOR_HUE = 0x0216,
            [Description("Saturation")]
            SD_COLOR_SATURATION = 0x0217,
            [Description("Additive Colour Mixer - UV")]
            SD_COLOR_ADD_UV = 0x0218,

            [Description("Static gobo wheel")]
            SD_STATIC_GOBO_WHEEL = 0x0301,
            [Description("Rotating gobo wheel")]
            SD_ROTO_GOBO_WHEEL = 0x0302,
            [Description("Prism wheel")]
            SD_PRISM_WHEEL = 0x0303,
            [Description("Effects wheel")]
            SD_EFFECTS_WHEEL = 0x0304,

            [Description("Beam size iris")]
            SD_BEAM_SIZE_IRIS = 0x0401,
            [Description("Edge/Lens focus")]
            SD_EDGE = 0x0402,
            [Description("Frost/Diffusion")]
            SD_FROST = 0x0403,
            [Description("Strobe/Shutter")]
            SD_STROBE = 0x0404,
            [Description("Zoom lens")]
            SD_ZOOM = 0x0405,
            [Description("Framing shutter")]
            SD_FRAMING_SHUTTER = 0x0406,
            [Description("Framing shutter rotation")]
            SD_SHUTTER_ROTATE = 0x0407,
            [Description("Douser")]
            SD_DOUSER = 0x0408,
            [Description("Barn Door")]
            SD_BARN_DOOR = 0x0409,

            /// <summary>
            /// The existing trailing comment belongs to the lamp-control member below it.
            /// </summary>
            [Description("Lamp control functions")]
            SD_LAMP_CONTROL = 0x0501,    //64B higher level set of lamp functions, e.g. To prevent inadvertent strikes.
            [Description("Fixture control channel")]
            SD_FIXTURE_CONTROL = 0x0502,
            [Description("Overall speed setting applied to multiple or all parameters")]
            SD_FIXTURE_SPEED = 0x0503,
            [Description("Macro control")]
            SD_MACRO = 0x0504,
            [Description("Relay or power control")]
            SD_POWER_CONTROL = 0x0505,
            [Description("Fan control")]
            SD_FAN_CONTROL = 0x0506,
            [Description("Heater control")]
            SD_HEATER_CONTROL = 0x0507,
            [Description("Fountain water pump control")]
            SD_FOUNTAIN_CONTROL = 0x0508,

            [Description("No definition")]
            SD_UNDEFINED = 0xFFFF
        };

        /// <summary>
        /// One-byte type codes. 0x00 is the primary slot and 0x01–0x07 are secondary slots tied to
        /// a primary one.
        /// </summary>
        public enum RDM_SLOT_ID_TYPE : byte
        {
            [Description("Slot directly controls parameter( represents Coarse for 16 - bit parameters ) ")]
            ST_PRIMARY = 0x00,
            [Description("Fine, for 16-bit parameters")]
            ST_SEC_FINE = 0x01,
            [Description("Slot sets timing value for associated parameter")]
            ST_SEC_TIMING = 0x02,
            [Description("Slot sets speed/velocity for associated parameter")]
            ST_SEC_SPEED = 0x03,
            [Description("Slot provides control/mode info for parameter")]
            ST_SEC_CONTROL = 0x04,
            [Description("Slot sets index position for associated parameter")]
            ST_SEC_INDEX = 0x05,
            [Description("Slot sets rotation speed for associated parameter")]
            ST_SEC_ROTATION = 0x06,
            [Description("Combined index/rotation control")]
            ST_SEC_INDEX_ROTATE = 0x07,
            [Description("Undefined secondary type")]
            ST_SEC_UNDEFINED = 0xFF
        };

        /// <summary>
        /// Each cleared type is its base type | 0x10: Advisory 0x02→0x12, Warning 0x03→0x13, Error
        /// 0x04→0x14.
        /// </summary>
        public enum RDM_STATUS_TYPES : byte
        {
            /// <summary>
            /// None
            /// </summary>
            [Description("None")]
            RDM_STATUS_NONE = 0x00,

            /// <summary>
            /// Get Last Message
            /// </summary>
            [Description("Get Last Message")]
            RDM_STATUS_GET_LAST_MESSAGE = 0x01,

            /// <summary>
            /// Advisory
            /// </summary>
            [Description("Advisory")]
            RDM_STATUS_ADVISORY = 0x02,

            /// <summary>
            /// Warning
            /// </summary>
            [Description("Warning")]
            RDM_STATUS_WARNING = 0x03,

            /// <summary>
            /// Error
            /// </summary>
            [Description("Error")]
            RDM_STATUS_ERROR = 0x04,

            /// <summary>
            /// Advisory Cleared
            /// </summary>
            [Description("Advisory Cleared")]
            RDM_STATUS_ADVISORY_CLEARED = 0x12,

            /// <summary>
            /// Warning Cleared
            /// </summary>
            [Description("Warning Cleared")]
            RDM_STATUS_WARNING_CLEARED = 0x13,

            /// <summary>
            /// Error Cleared
            /// </summary>
            [Description("Error Cleared")]
            RDM_STATUS_ERROR_CLEARED = 0x14,
        };

        /// <summary>
        /// Not in value order; for example, 0x0004 and 0x0005 are listed after 0x0052. The
        /// descriptions use %d, %L and %x placeholders, which string.Format leaves untouched
        /// because they have no braces, so the caller must substitute them.
        /// </summary>
        public enum RDM_STATUS_MESSAGE : UInt16
        {
            [Description("%L failed calibration")]
            STS_CAL_FAIL = 0x0001,
            [Description("%L sensor not found")]
            STS_SENS_NOT_FOUND = 0x0002,
            [Description("%L sensor always on")]
            STS_SENS_ALWAYS_ON = 0x0003,

            [Description("Lamp doused")]
            STS_LAMP_DOUSED = 0x0011,
            [Description("Lamp failed to strike")]
            STS_LAMP_STRIKE = 0x0012,

            [Description("Sensor %d over temp at %d degrees C")]
            STS_OVERTEMP = 0x0021,
            [Description("Sensor %d under temp at %d degrees C")]
            STS_UNDERTEMP = 0x0022,
            [Description("Sensor %d out of range")]
            STS_SENS_OUT_RANGE = 0x0023,

            [Description("Phase %d over voltage at %d V.")]
            STS_OVERVOLTAGE_PHASE = 0x0031,
            [Description("Phase %d under voltage at %d V.")]
            STS_UNDERVOLTAGE_PHASE = 0x0032,
            [Description("Phase %d over current at %d A.")]
            STS_OVERCURRENT = 0x0033,
            [Description("Phase %d under current at %d A.")]
            STS_UNDERCURRENT = 0x0034,
            [Description("Phase %d is at %d degrees")]
            STS_PHASE = 0x0035,
            [Description("Phase %d Error.")]
            STS_PHASE_ERROR = 0x0036,
            [Description("%d Amps")]
            STS_AMPS = 0x0037,
            [Description("%d Volts")]
            STS_VOLTS = 0x0038,

            [Description("No Dimmer")]
            STS_DIMSLOT_OCCUPIED = 0x0041,
            [Description("Tripped Breaker")]
            STS_BREAKER_TRIP = 0x0042,
            [Description("%d Watts")]
            STS_WATTS = 0x0043,
            [Description("Dimmer Failure")]
            STS_DIM_FAILURE = 0x0044,
            [Description("Panic Mode")]
            STS_DIM_PANIC = 0x0045,

            [Description("%L ready")]
            STS_READY = 0x0050,
            [Description("%L not ready")]
            STS_NOT_READY = 0x0051,
            [Description("%L low fluid")]
            STS_LOW_FLUID = 0x0052,
            [Description("%L feedback error")]
            STS_FEEDBACK_ERROR = 0x0004,
            [Description("%L index circuit error")]
            STS_INDEX_ERROR = 0x0005,

            [Description("Lamp access open")]
            STS_LAMP_ACCESS_OPEN = 0x0013,
            [Description("Lamp on without command")]
            STS_LAMP_ALWAYS_ON = 0x0014,

            [Description("Lamp or cable failure")]
            STS_LOAD_FAILURE = 0x0046,

            [Description("EEPROM error")]
            STS_EEPROM_ERROR = 0x0060,
            [Description("RAM error")]
            STS_RAM_ERROR = 0x0061,
            [Description("FPGA programming error")]
            STS_FPGA_ERROR = 0x0062,

            [Description("Proxy Drop: PID %x at TN %d")]
            STS_PROXY_BROADCAST_DROPPED = 0x0070,
            [Description("DMX ASC %x, received OK")]
            STS_ASC_RXOK = 0x0071,
            [Description("DMX ASC %x, now dropped")]
            STS_ASC_DROPPED = 0x0072,

            [Description("DMX NSC never received")]
            STS_DMXNSCNONE = 0x0080,
            [Description("DMX NSC received, now dropped")]
            STS_DMXNSCLOSS = 0x0081,
            [Description("DMX NSC timing, or packet error")]
            STS_DMXNSCERROR = 0x0082,
            [Description("DMX NSC received OK")]
            STS_DMXNSC_OK = 0x0083
        };

        /// <summary>
        /// Splits the 16-bit code into category (high byte) and subtype (low byte). Example: 0x0502
        /// gives c = 0x05, d = 0x02, so "AC Fluorescent".
        /// </summary>
        public static string GetProductCategoryString(UInt16 ProductCategory)
        {
            byte c = 0;
            byte d = 0;

            // A ushort shifted right by 8 is 0..255, so this cast never drops bits.
            c = (byte)(ProductCategory >> 8);
            // Keeps only the low 8 bits. This relies on the default unchecked context; under
            // checked arithmetic the cast throws for any input above 0xFF.
            d = (byte)(ProductCategory);

            // Every branch returns, so an unknown code never throws. It ends in an "Other" or "not
            // recognised" string instead.
            switch (c)
            {
                // Category 0x00 returns "Not Declared" whatever the low byte is.
                case 0x00:
                    return ("Not Declared");

                case 0x01://Fixture
                    switch (d)
                    {
                        case 0x00:
                            return ("Fixture");
                        case 0x01:
                            return ("Fixed Fixture");
                        case 0x02:
                            return ("Moving Yoke");
                        case 0x03:
                            return ("Moving Mirror");
                        // Any unlisted subtype falls here, not just 0xFF. For example, 0x0107 also
                        // reads as "Other Fixture".
                        default:
                            return ("Other Fixture");
                    }

                case 0x02://Fixture Accessories
                    switch (d)

                    {
                        case 0x00:
                            return ("Fixture Accessories");
                        case 0x01:
                            return ("Scrollers / Colour Changers");
                        case 0x02:
                            return ("Yoke add-on");
                        case 0x03:
                            return ("Moving mirror add - on");
                        case 0x04:
                            return ("Effect Discs");
                        case 0x05:
                            return ("Gobo Rotators / Iris / Shutters / Dousers Beam modifiers.");
                        default:
                            return ("Other Fixture Accessories");
                    }

                case 0x03://Projectors
                    switch (d)
                    {
                        case 0x00:
                            return ("Projector");
                        case 0x01:
                            return ("Fixed Projector");
                        case 0x02:
                            return ("Moving Yoke Projector");
                        case 0x03:
                            return ("Moving Mirror Projector");
                        default:
                            return ("Other Projector");
                    }

                case 0x04://Atmospheric Effects
                    switch (d)
                    {
                        case 0x00:
                            return ("Atmospheric Effect");
                        case 0x01:
                            return ("Fogger / Hazer / Flame, etc.");
                        case 0x02:
                            return ("Pyrotechnic");
                        default:
                            return ("Other Atmospheric Effect");
                    }

                case 0x05://Dimmers
                    switch (d)
                    {
                        case 0x00:
                            return ("Dimmer");
                        case 0x01:
                            return ("AC > 50VAC");
                        case 0x02:
                            return ("AC Fluorescent");
                        case 0x03:
                            return ("High Voltage outputs such as Neon or other cold cathode.");
                        case 0x04:
                            return ("Non-Dim module in dimmer rack.");
                        case 0x05:
                            return ("AC <= 50V such as 12/24V AC Low voltage lamps.");
                        case 0x06:
                            return ("AC dimmer");
                        case 0x07:
                            return ("Variable DC level output");
                        case 0x08:
                            return ("Chopped (PWM) output.");
                        case 0x09:
                            return ("Specialized LED dimmer.");
                        default:
                            return ("Other Dimmer");
                    }

                case 0x06://Power
                    switch (d)
                    {
                        case 0x00:
                            return ("Power Control");
                        case 0x01:
                            return ("Contactor racks, other forms of Power Controllers.");
                        case 0x02:
                            return ("Generators");
                        default:
                            return ("Other Power Control");
                    }

                case 0x07://Scenic
                    switch (d)
                    {
                        case 0x00:
                            return ("Scenic Drive");
                        case 0x01:
                            return ("Rotators / Kabuki drops, etc.");
                        default:
                            return ("Other Scenic Drivers");
                    }

                case 0x08://DMX Infrastructure
                    switch (d)
                    {
                        case 0x00:
                            return ("DMX Infrastructure");
                        case 0x01:
                            return ("Splitters / repeaters / data patch / Ethernet products used to distribute DMX universes.");
                        case 0x02:
                            return ("Protocol Conversion analogue decoders.");
                        default:
                            return ("Other DMX Infrastructure");
                    }

                case 0x09:
                    switch (d)
                    {
                        case 0x00:
                            return ("AV Equipment");
                        case 0x01:
                            return ("Audio controller or device.");
                        case 0x02:
                            return ("Video controller or display device.");
                        default:
                            return ("Other AV Equipment");
                    }

                case 0x0a:
                    switch (d)
                    {
                        case 0x00:
                            return ("Parameter Monitoring Equipment");
                        case 0x01:
                            return ("Product that monitors AC line voltage, current or power.");
                        case 0x02:
                            return ("Product that monitors DC line voltage, current or power.");
                        case 0x03:
                            return ("Temperature or other environmental parameter.");
                        default:
                            return ("Other Parameter Monitoring Equipment");
                    }

                case 0x70:
                    switch (d)
                    {
                        case 0x00:
                            return ("Controller or Backup device");
                        case 0x01:
                            return ("Controller");
                        case 0x02:
                            return ("Backup device");
                        default:
                            return ("Other Controllers or Backup device");
                    }

                // The low byte is ignored, so 0x7101 and 0x71FF both give this text.
                case 0x71:
                    return ("Other Test Equipment");

                // The low byte is ignored. 0x7FFF and any other 0x7Fxx give "Miscellaneous".
                case 0x7F:
                    return ("Miscellaneous");

                default:

                    // Tested on the full 16-bit value because the high bytes 0x80–0xDF have no
                    // case of their own. Codes from 0xE000 up, and any high byte not listed above,
                    // fall through to "not recognised".
                    if (ProductCategory >= 0x8000 && ProductCategory <= 0xDfff)
                    {
                        return ("Manufacture Specific");
                    }

                    return ("Category Code not recognised.");
            }
        }

        /// <summary>
        /// Casting any ushort to the enum never throws in C#, even for values with no member. Only
        /// the description lookup can reach the catch.
        /// </summary>
        public static string GetProductDetailString(ushort ProductDetailID)
        {
            try
            {
                return ((RDM_PRODUCT_DETAIL)ProductDetailID).GetDescription();
            }
            catch (Exception)
            {
                // Any exception from the lookup is swallowed and replaced by this fixed text.
                return "Unrecognised product detail";
            }
        }

        /// <summary>
        /// As above, the cast accepts every ushort. The catch only covers GetDescription.
        /// </summary>
        public static string GetRdmPidString(ushort PID)
        {
            try
            {
                return ((RDM_PID)PID).GetDescription();
            }
            catch (Exception)
            {
                return "Unrecognised product detail";
            }
        }
    }
}
