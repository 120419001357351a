/*
 * Art-Net protocol values kept in one place: the packet ID in two forms, the port and version,
 * field lengths and limits, and enums for opcodes, report codes, styles and commands. Nothing here
 * runs. Apart from the ID array, every value is a const, and C# copies const values into each
 * referencing assembly at compile time, so changing one takes effect only after users are
 * recompiled. Most enums declare byte or ushort as their underlying type so a cast fits the packet
 * field directly.
 */
namespace Zalratec.Protocols.Art_Net
{
    public static class Constants
    {
        public const uint DMX_MAX_PAYLOAD = 512;
        /// <summary>
        /// Room for the 512 payload slots plus one byte for the start code, giving 513.
        /// </summary>
        public const uint DMX_MAX_BUFFER = DMX_MAX_PAYLOAD + 1;
        /// <summary>
        /// Works out to 513 - 512 + 24 = 25 bytes.
        /// </summary>
        public const uint DMX_MIN_BUFFER = DMX_MAX_BUFFER - DMX_MAX_PAYLOAD + 24;
        public const byte DMX_START_CODE = 0;

        /// <summary>
        /// Holds the same eight bytes as Art_Net_ID_Array, with 'A' (0x41) in the lowest byte and
        /// the zero terminator in the highest. Reading the 8-byte header as a little-endian long
        /// therefore yields this value.
        /// </summary>
        public const long Art_Net_ID             = 0x00L << 56 | 0x74L << 48 | 0x65L << 40 | 0x4EL << 32 | 0x2DL << 24 | 0x74L << 16 | 0x72L << 8 | 0x41L;

        public const int Art_Net_IDLength        = 8;
        /// <summary>
        /// The 8-byte ID plus four more bytes, 12 in all.
        /// </summary>
        public const int Art_Net_Min_Packet_Length = Art_Net_IDLength + 4;
        public const int NETID0                  = 0x02;
        public const int NETID1                  = 0x0A;
        /// <summary>
        /// 0x1936 is 6454 in decimal.
        /// </summary>
        public const ushort Art_Net_DefaultPort  = 0x1936;
        public const byte Art_Net_ProtocolVersion = 0x0E;
        public const byte Art_Net_Bindings_Not_Supported = 0;
        public const byte Art_Net_Root_Bind      = 0;
        public const int Art_Net_MaxNumPorts     = 4;
        public const int Art_Net_MaxExNumPorts   = 32;

        public const int Art_Net_ShortNameLength = 18;
        public const int Art_Net_LongNameLength  = 64;
        public const int Art_Net_NodeReportLength= 64;
        public const int Art_Net_NodeReportTextLength = 51;

        public const int Art_Net_PortNameLength  = 32;
        public const int Art_Net_MaxDataLength   = 512;

        public const int RdmSubPayload           = 512;
        public const int MaxRdmDevicePerUniverse = 512;
        public const int MaxSensor               = 32;

        public const int MaxSubDevice            = 512;
        public const int MaxTxIpInTable          = 4;
        public const int RdmRetry                = 5;
        public const int RdmRetrySet             = 10;
        public const int MaxLegendLength         = 32;
        public const int MaxLostTimer            = 4;



        /// <summary>
        /// The characters of the ID in wire order, including the trailing zero, so its length
        /// matches Art_Net_IDLength.
        /// </summary>
        public static readonly char[] Art_Net_ID_Array = 
        {
            'A',  //0x41
            'r',  //0x72
            't',  //0x74
            '-',  //0x2D
            'N',  //0x4E
            'e',  //0x65
            't',  //0x74
            (char)0x00,  //0x00
        };

        public enum ArtRDMCommand
        {
            ArProcess = 0,

        }

        public enum ArtTriggerKeys
        {
            KeyAscii = 0,
            KeyMacro = 1,
            KeySoft = 2,
            KeyShow = 3,

        }

        /// <summary>
        /// Larger values mean higher priority, from DpLow at 0x10 up to DpVol at 0xf0, with DpNone
        /// at 0xff.
        /// </summary>
        public enum DiganisticPriorityCodes : byte
        {
            DpLow  = 0x10,
            DpMed  = 0x40,
            DpHigh = 0x80,
            DpCritical = 0xe0,
            DpVol  = 0xf0,
            DpNone = 0xff,
        }

        public enum NodeConfigurationCommands : byte
        {
            AcNone           = 0x00,
            AcCancelMerge    = 0x01,
            AcLedNormal      = 0x02,
            AcLedMute        = 0x03,
            AcLedLocate      = 0x04,
            AcResetRxFlags   = 0x05,
            /// <summary>
            /// The last digit of each Merge and Clear name is a port index from 0 to 3, matching
            /// Art_Net_MaxNumPorts, added to a base of 0x10, 0x50 or 0x90. For example, an HTP
            /// merge on port 2 is 0x50 + 2 = 0x52.
            /// </summary>
            AcMergeLtp0      = 0x10,
            AcMergeLtp1      = 0x11,
            AcMergeLtp2      = 0x12,
            AcMergeLtp3      = 0x13,
            AcMergeHtp0      = 0x50,
            AcMergeHtp1      = 0x51,
            AcMergeHtp2      = 0x52,
            AcMergeHtp3      = 0x53,
            AcClearOp0       = 0x90,
            AcClearOp1       = 0x91,
            AcClearOp2       = 0x92,
            AcClearOp3       = 0x93,
        }

        /// <summary>
        /// Only RcDebug is given a value; every later member counts up by one, so RcUserFail is 15.
        /// Inserting or reordering members shifts every value after the change.
        /// </summary>
        public enum NodeReportCodes
        {
            RcDebug = 0x0000,
            RcPowerOk,
            RcPowerFail,
            RcSocketWr1,
            RcParseFail,
            RcUdpFail,
            RcShNameOk,
            RcLoNameOk,
            RcDmxError,
            RcDmxUdpFull,
            RcDmxRxFull,
            RcSwitchErr,
            RcConfigErr,
            RcDmxShort,
            RcFirmFail,
            RcUserFail,
        }

        public enum OpCodes : ushort
        {
            /// <summary>
            /// Zero, so a default(OpCodes) reads as INVALID rather than as a real opcode.
            /// </summary>
            INVALID          = 0x0000,
            OpPoll           = 0x2000,
            OpPollReply      = 0x2100,
            OpPollFpReply    = 0x2200,
            OpDiagData       = 0x2300,
            OpCommand        = 0x2400,
            OpDmx            = 0x5000,
            OpNzs            = 0x5100,
            OpSync           = 0x5200,
            OpAddress        = 0x6000,
            OpInput          = 0x7000,
            OpTodRequest     = 0x8000,
            OpTodData        = 0x8100,
            OpTodControl     = 0x8200,
            OpRdm            = 0x8300,
            OpRdmSub         = 0x8400,
            OpMedia          = 0x9000,
            OpMediaPatch     = 0x9100,
            OpMediaControl   = 0x9200,
            OpMediaControlReply = 0x9300,
            OpTimeCode       = 0x9700,
            OpTimeSync       = 0x9800,
            OpTrigger        = 0x9900,
            OpDirectory      = 0x9A00,
            OpDirectoryReply = 0x9B00,
            OpVideoSetup     = 0xA010,
            OpVideoPalette   = 0xA020,
            OpVideoData      = 0xA040,
            OpMacMaster      = 0xF000,
            OpMacSlave       = 0xF100,
            OpFirmwareMaster = 0xF200,
            OpFirmwareReply  = 0xF300,
            OpFileTnMaster   = 0xF400,
            OpFileFnMaster   = 0xF500,
            OpFileFnReply    = 0xF600,
            OpIpProg         = 0xF800,
            OpIpProgReply    = 0xF900,

        }

        /// <summary>
        /// Byte-sized so a style can be cast straight into a one-byte field.
        /// </summary>
        public enum SyleCodes : byte
        {
            StyleNode       = 0x00,
            StyleController = 0x01,
            StyleMedia      = 0x02,
            StyleRoute      = 0x03,
            StyleBackup     = 0x04,
            StyleConfig     = 0x05,
            StyleVisual     = 0x06,
        }

        /// <summary>
        /// TodFull and TodNak sit at the two ends of the byte range, 0x00 and 0xff.
        /// </summary>
        public enum TODCommand : byte
        {
            TodFull          = 0x00,
            TodNak           = 0xff,
        }

        public enum TODControlCommand : byte
        {
            AtcNone          = 0x00,
            AtcFlush         = 0x01,
        }
    }
}
