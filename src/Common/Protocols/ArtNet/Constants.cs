using System;
using System.Linq;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// Fixed sizes, codes and flag values shared by the Art-Net packet classes, so the readers and
    /// writers agree on field widths.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Indentifier Array consists of 8 Octets
        /// MSB is [7] 
        /// LSB is [0]
        ///   [7] = A
        ///   [6] = r
        ///   [5] = t
        ///   [4] = -
        ///   [3] = N
        ///   [2] = e
        ///   [1] = t
        ///   [0] = \0
        /// <para>
        /// As defined in Page 5
        /// </para>
        /// </summary>
        public static readonly char[] Art_Net_ID_Array = new char[] { 'A', 'r', 't', '-', 'N', 'e', 't', '\0' };
        /// <summary>
        /// The identifying string of the Art-Net protocol
        /// </summary>
        public const long Art_Net_ID = 32762483742896705;
        /// <summary>
        /// The length of the <see cref="Art_Net_ID"/>
        /// </summary>
        public const int Art_Net_IDLength = 8;
        /// <summary>
        /// The minimal length of an Art-Net packet. Smaller will not be read and will throw an <see cref="Exceptions.ArtNetException"/>
        /// </summary>
        public const int Art_Net_Min_Packet_Length = 12;

        /// <summary>
        /// Lower Byte of generic Net ID fields
        /// </summary>
        public const int NETID0 = 2;
        /// <summary>
        /// Upper Byte of generic Net ID fields
        /// </summary>
        public const int NETID1 = 10;

        /// <summary>
        /// The default port for Art-Net as per spec Page 9
        /// </summary>
        public const ushort Art_Net_DefaultPort = 6454; //http://www.iana.org/assignments/port-numbers

        /// <summary>
        /// The Art-Net UDP port, the same value as Art_Net_DefaultPort.
        /// </summary>
        public const ushort ARTNET_PORT = Art_Net_DefaultPort;

        /// <summary>
        /// Protocol version as per Page 8
        /// </summary>
        public const byte Art_Net_ProtocolVersion = 14;

        /// <summary>
        /// Art_Net_Bindings_Not_Supported is used in packet creation when TYPE is known to not support Art_Net_Root_Bind
        /// </summary>
        public const byte Art_Net_Bindings_Not_Supported = 0;
        /// <summary>
        /// Art_Net_Root_Bind is used in packet creation when TYPE is known to not support Art_Net_Root_Bind
        /// </summary>
        public const byte Art_Net_Root_Bind = 0;

        /// <summary>
        /// MaxPortsache - stated on page 19 - Bottom of Column two
        /// </summary>
        public const int Art_Net_MaxNumPorts = 4;
        /// <summary>
        /// The length of a Universe Address - stated on page 8
        /// </summary>
        public const int Art_Net_MaxExNumPorts = Art_Net_MaxNumPorts * 8;
        /// <summary>
        /// The Length of a ShortName - stated on page 16
        /// </summary>
        public const int Art_Net_ShortNameLength = 18;
        /// <summary>
        /// The Length of a LongName - stated on page 16
        /// </summary>
        public const int Art_Net_LongNameLength = 64;
        /// <summary>
        /// The Length of a Node Report - stated on page 16
        /// </summary>
        public const int Art_Net_NodeReportLength = 64;
        /// <summary>
        /// The Length of the Node Report Message
        /// </summary>
        public const int Art_Net_NodeReportTextLength = 64 - 13;
        /// <summary>
        /// Fixed width, in bytes, set aside for a port name.
        /// </summary>
        public const int Art_Net_PortNameLength = 32;
        /// <summary>
        /// The maximum length of DMX data
        /// </summary>
        public const int Art_Net_MaxDataLength = 512;
        /// <summary>
        /// The length of RDM Sub Devices - stated on page 26
        /// </summary>
        public const int RdmSubPayload = 512;
        /// <summary>
        /// The Number of Devices per Universe - stated on page 26
        /// </summary>
        public const int MaxRdmDevicePerUniverse = 512;
        /// <summary>
        /// The length of Sensor Readings - stated on page 33
        /// </summary>
        public const int MaxSensor = 32;
        /// <summary>
        /// The length of Sub-Devices in an ArtTodData packet- stated on page 25
        /// </summary>
        public const int MaxSubDevice = 512;
        /// <summary>
        /// The number of IPs in an ArtIPList packet - stated on page 64
        /// </summary>
        public const int MaxTxIpInTable = 4;
        /// <summary>
        /// The number of times you should attempt to send an RDM Packet - stated on page 26
        /// </summary>
        public const int RdmRetry = 5;
        /// <summary>
        /// The number of times you should attempt to Set/Slot settings - stated on page 29
        /// </summary>
        public const int RdmRetrySet = 10;
        /// <summary>
        /// The maximum length of a scene legend & label name - stated on page 39
        /// </summary>
        public const int MaxLegendLength = 32;
        /// <summary>
        /// The maximum number of layers a video display can handle simultaneously
        /// </summary>
        public const int MaxLostTimer = 4;


        /// <summary>
        /// This is stated on page 13
        /// </summary>
        public enum NodeReportCodes
        {
            /// <summary>
            /// The codes run from 0x0000 to 0x000f with no gaps. RcDebug is zero, so a
            /// NodeReportCodes field that was never set reads as RcDebug.
            /// </summary>
            RcDebug = 0x0000, // Booted in debug mode(Only used in development)
            RcPowerOk = 0x0001, // Power On Tests successful
            RcPowerFail = 0x0002, // Hardware tests fail, card is faulty
            RcSocketWr1 = 0x0003, // Last UDP from node has a incorrect length. Card is faulty
            RcParseFail = 0x0004, // Unable to decode last UDP.Card is faulty
            RcUdpFail = 0x0005, // Unable to build a suitable UDP packet for last request.Card is faulty.
            RcShNameOk = 0x0006, // The was previously a user SHORT_NAME programmed. 
            RcLoNameOk = 0x0007, // The was previously a user LONG_NAME programmed. 
            RcDmxError = 0x0008, // Last DMX512 frame had a bad checksum
            RcDmxUdpFull = 0x0009, // Last UDP has been discarded in an attempt to output DMX frames too fast.
            RcDmxRxFull = 0x000a, // DMX receiver buffers were not serviced fast enough.
            RcSwitchErr = 0x000b, // NetSwitch or SubSwitch error.
            RcConfigErr = 0x000c, // Configuration does not match firmware.
            RcDmxShort = 0x000d, // DMX output short detected.See TodControl command.
            RcFirmFail = 0x000e, // Last attempt to upload new firmware failed.
            /// <summary>
            /// The comment lines below this member all belong to RcUserFail. They list the reasons
            /// for a failed sign-in.
            /// </summary>
            RcUserFail = 0x000f, // User can't sign in because:
            // - Pin incorrect
            // - Role does not exist
            // - Role does not have access to LAN settings)
        }

        /// <summary>
        /// As defined as of Table 6 on Page 36
        /// </summary>
        public enum OpCodes : ushort
        {
            /// <summary>
            /// Zero is the default value of any OpCodes field. A packet whose opcode was never
            /// assigned therefore shows as INVALID, not as a real packet type.
            /// </summary>
            INVALID = 0,
            /// <summary>
            /// Most opcodes here step by 0x0100 and end in 00, so the high byte alone tells them
            /// apart.
            /// </summary>
            OpPoll = 0x2000,
            /// <summary>
            /// This is an ArtPollReply Message
            /// </summary>
            OpPollReply = 0x2100,
            /// <summary>
            /// This sits between OpPollReply (0x2100) and OpDiagData (0x2300). Keep the values
            /// unique, because GetOpCodeDescription looks names up by value.
            /// </summary>
            OpPollFpReply = 0x2200,
            /// <summary>
            /// A Diagnostic message such as a short cable, or an errant product is being used.
            /// </summary>
            OpDiagData = 0x2300,
            /// <summary>
            /// Used to send text based parameter commands in ASCII text format.
            /// </summary>
            OpCommand = 0x2400,
            /// <summary>
            /// This is essentially an ArtDMX Packet, 512 bytes long.
            /// For the modern manner, please see <see cref="ArtNet_ArtDmx"/>
            /// </summary>
            OpDmx = 0x5000,
            /// <summary>
            /// A variant of ArtDMX that can send a DMX start code other than the standard null start code.
            /// </summary>
            OpNzs = 0x5100,
            /// <summary>
            /// A variant of ArtDMX
            /// which makes the transmitting device display synchronous.
            /// </summary>
            OpSync = 0x5200,
            /// <summary>
            /// Used to remotely program a Node's port switches, short & long names.
            /// </summary>
            OpAddress = 0x6000,
            /// <summary>
            /// The trailing letter markers on these members are kept as they stand.
            /// </summary>
            OpInput = 0x7000, //I
            OpTodRequest = 0x8000, //A
            OpTodData = 0x8100, //A
            OpTodControl = 0x8200, //A
            OpRdm = 0x8300, //A
            OpRdmSub = 0x8400, //A
            /// <summary>
            /// Packet type for media server communication
            /// </summary>
            OpMedia = 0x9000, //I
            /// <summary>
            /// The media group uses 0x90 to 0x9B in the high byte, with a low byte of 00.
            /// </summary>
            OpMediaPatch = 0x9100, //I
            OpMediaControl = 0x9200, //I
            OpMediaControlReply = 0x9300, //I
            OpTimeCode = 0x9700, //I
            OpTimeSync = 0x9800, //I
            OpTrigger = 0x9900, //I
            OpDirectory = 0x9A00, //I
            OpDirectoryReply = 0x9B00, //I
            /// <summary>
            /// The three video opcodes all share the high byte 0xA0 and differ only in the low byte
            /// (0x10, 0x20, 0x40). Anything that matched opcodes on the high byte alone would treat
            /// them as the same type.
            /// </summary>
            OpVideoSetup = 0xA010,
            OpVideoPalette = 0xA020,
            OpVideoData = 0xA040,
            /// <summary>
            /// Packet type for sending MAC address updates to a Node
            /// </summary>
            OpMacMaster = 0xF000, //A
            /// <summary>
            /// In this group, each reply or slave code is its master code plus 0x0100: 0xF000 pairs
            /// with 0xF100.
            /// </summary>
            OpMacSlave = 0xF100, //A
            /// <summary>
            /// Packet type for sending Firmware updates to a Node
            /// </summary>
            OpFirmwareMaster = 0xF200, //A
            /// <summary>
            /// The reply to OpFirmwareMaster (0xF200).
            /// </summary>
            OpFirmwareReply = 0xF300, //A
            /// <summary>
            /// TFTP Packet used to retrieve the user file (loadable data such as eeprom settings file) from the Node
            /// </summary>
            OpFileTnMaster = 0xF400, //A
            /// <summary>
            /// The file codes form a group at 0xF400 to 0xF600.
            /// </summary>
            OpFileFnMaster = 0xF500, //A
            /// <summary>
            /// The reply to OpFileFnMaster, one step above it.
            /// </summary>
            OpFileFnReply = 0xF600, //A
            /// <summary>
            /// Packet type for sending IP address and Subnet mask information to a Node
            /// </summary>
            OpIpProg = 0xF800, //A
            /// <summary>
            /// Packet type used to reply to an IpProgram Packet, containing current & new settings
            /// </summary>
            OpIpProgReply = 0xF900, //A
        }

        /// <summary>
        /// Enumeration of the flags defining input type & status as per Spec page 31
        /// </summary>
        [Flags]
        public enum InputStatusFlags : byte
        {
            /// <summary>
            /// Input is receiving Error Data
            /// </summary>
            ERRORS = 0x04,
            /// <summary>
            /// Disable input means that the input is diabled
            /// </summary>
            INPUT_DISABLED = 0x08,
            /// <summary>
            /// The 'text' data bit is set if the input buffer contains is receiving text packets
            /// </summary>
            TEXT = 0x10,
            /// <summary>
            /// The 'SIP' data bit is set if the input buffer is receiving SIP Diagnostic Text.
            /// </summary>
            SIP = 0x20,
            /// <summary>
            /// The 'test' data bit is set if the input buffer contains test data.
            /// </summary>
            TEST_PACKETS = 0x40,
            /// <summary>
            /// Input is receiving DMX512 Data
            /// </summary>
            DATA = 0x80,
        }
        /// <summary>
        /// Enumeration of the flags defining output type & status as per Spec page 31
        /// </summary>
        [Flags]
        public enum OutputStatusFlags : byte
        {
            /// <summary>
            /// Output is transmitting sACN
            /// </summary>
            SACN = 0x01,
            /// <summary>
            /// Merge mode is LTP
            /// </summary>
            LTP = 0x02,
            /// <summary>
            /// A short is detected on the output
            /// </summary>
            SHORT = 0x04,
            /// <summary>
            /// The output is merging data
            /// </summary>
            MERGING = 0x08,
            /// <summary>
            /// The 'text' data bit is set if the output is transmitting text packets
            /// </summary>
            TEXT = 0x10,
            /// <summary>
            /// The 'SIP' data bit is set if the output is transmitting SIP Diagnostic Text.
            /// </summary>
            SIP = 0x20,
            /// <summary>
            /// The 'test' data bit is set if the output contains test data.
            /// </summary>
            TEST_PACKETS = 0x40,
            /// <summary>
            /// Output is transmitting DMX512 Data
            /// </summary>
            DATA = 0x80,
        }
        /// <summary>
        /// Enumeration of the flags defining output type & status as per Spec page 31
        /// </summary>
        [Flags]
        public enum OutputStatusFlagsB : byte
        {
            /// <summary>
            /// Output style flag
            /// </summary>
            OUTPUT_STYLE = 0x40,
            /// <summary>
            /// RDM flag
            /// </summary>
            RDM = 0x80,
        }
        /// <summary>
        /// As defined as of Table 1 on page 11
        /// </summary>
        [Flags]
        public enum PortTypeFlags : byte
        {
            /// <summary>
            /// DMX512
            /// </summary>
            DMX = 0x00,
            /// <summary>
            /// This port supports MIDI 
            /// </summary>
            MIDI = 0x01,
            /// <summary>
            /// This port supports AVB
            /// </summary>
            AVB = 0x02,
            /// <summary>
            /// This port supports Colortran CMX
            /// </summary>
            COLORTRAN_CMX = 0x03,
            /// <summary>
            /// This port supports ADB protocol
            /// </summary>
            ADB = 0x04,
            /// <summary>
            /// This port supports Art-Net
            /// </summary>
            ART_NET = 0x05,
            /// <summary>
            /// This port supports DALI
            /// </summary>
            DALI = 0x06,

            /// <summary>
            /// Port is input, set by bit 6 = 1
            /// </summary>
            INPUT = 0x40,
            /// <summary>
            /// Port is output, set by bit 7 = 1
            /// </summary>
            OUTPUT = 0x80,
        }

        /// <summary>
        /// Art-Net Node Configuration Commands pages 35-36
        /// </summary>
        public enum NodeConfigurationCommands : byte
        {
            //Port independent commamds
            /// <summary>
            /// Ignore this field
            /// </summary>
            AcNone = 0x00,
            /// <summary>
            /// Cancel any expiring HTP/LTP merge.
            /// </summary>
            AcCancelMerge = 0x01,
            /// <summary>
            /// Revert to normal Led operation
            /// </summary>
            AcLedNormal = 0x02,
            /// <summary>
            /// Disable all Network connections and display a strobing red Led.
            /// </summary>
            AcLedMute = 0x03,
            /// <summary>
            /// Display only red Led and buzz or vibrate in an attempt to locate physically.
            /// </summary>
            AcLedLocate = 0x04,
            /// <summary>
            /// Clear all error flags.
            /// </summary>
            AcResetRxFlags = 0x05,
            /// <summary>
            /// Turn on analysis mode
            /// </summary>
            AcAnalysisOn = 0x06,
            /// <summary>
            /// Turn off analysis mode
            /// </summary>
            AcAnalysisOff = 0x07,
            /// <summary>
            /// If a loss of valid DMX signal is detected at DMX input, hold last values.
            /// </summary>
            AcFailHold = 0x08,
            /// <summary>
            /// If a loss of valid DMX signal is detected at DMX input, force all outputs to zero.
            /// </summary>
            AcFailZero = 0x09, //0x09
            /// <summary>
            /// If a loss of valid DMX signal is detected at DMX input, force all outputs to full.
            /// </summary>
            AcFailFull = 0x0a, //0x0a
            /// <summary>
            /// If a loss of valid DMX signal is detected at DMX input, force stored scene from V3 TO extension commands.
            /// </summary>
            AcFailScene = 0x0b, //0x0b
            /// <summary>
            /// Record failsafe scene (if implemented)
            /// </summary>
            AcFailRecord = 0x0c, //0x0c

            //Port dependent commands
            //Merge mode ignored for ArtDmx in addport.
            /// <summary>
            /// Set DMX Port to LTP at next refresh of new DMX frame
            /// </summary>
            AcMergeLtp0 = 0x10, //page 35-36
            /// <summary>
            /// Each port-dependent code has two parts. The high nibble selects the action and the
            /// low nibble is the port index, from 0 to 3. For example, 0x12 means LTP merge on port
            /// 2. Only indices below Art_Net_MaxNumPorts (4) have names, so a value such as 0x14 is
            /// not a defined member.
            /// </summary>
            AcMergeLtp1 = 0x11, //page 35-36
            AcMergeLtp2 = 0x12, //page 35-36
            AcMergeLtp3 = 0x13, //page 35-36
            /// <summary>
            /// Set DMX Port to HTP at next refresh of new DMX frame
            /// </summary>
            AcMergeHtp0 = 0x50, //page 35-36
            /// <summary>
            /// The HTP merge group is 0x5n, where n is the port. It is declared before the 0x2n
            /// group, which has no effect on the values.
            /// </summary>
            AcMergeHtp1 = 0x51, //page 35-36
            AcMergeHtp2 = 0x52, //page 35-36
            AcMergeHtp3 = 0x53, //page 35-36
            /// <summary>
            /// Set DMX Port direction to output.
            /// <para>
            /// For nodes that support DMX outputs with the option to switch between input and outputs.
            /// </para>
            /// </summary>
            AcDirectionTx0 = 0x20, //page 35-36
            /// <summary>
            /// The output-direction group is 0x2n. For example, 0x21 sets port 1 to transmit.
            /// </summary>
            AcDirectionTx1 = 0x21, //page 35-36
            AcDirectionTx2 = 0x22, //page 35-36
            AcDirectionTx3 = 0x23, //page 35-36
            /// <summary>
            /// Set DMX Port direction to input.
            /// <para>
            /// For nodes that support DMX outputs with the option to switch between input and outputs.
            /// </para>
            /// </summary>
            AcDirectionRx0 = 0x30, //page 35-36
            /// <summary>
            /// The input-direction group is 0x3n, which mirrors the 0x2n output group.
            /// </summary>
            AcDirectionRx1 = 0x31, //page 35-36
            AcDirectionRx2 = 0x32, //page 35-36
            AcDirectionRx3 = 0x33, //page 35-36
            /// <summary>
            /// Set DMX Port protocol to Art-Net.
            /// <para>
            /// For nodes that support DMX outputs with multiple protocols.
            /// </para>
            /// </summary>
            AcArtNetSel0 = 0x60, //page 35-36
            /// <summary>
            /// The Art-Net protocol-select group is 0x6n.
            /// </summary>
            AcArtNetSel1 = 0x61, //page 35-36
            AcArtNetSel2 = 0x62, //page 35-36
            AcArtNetSel3 = 0x63, //page 35-36
            /// <summary>
            /// Set DMX Port protocol to Streaming ACN.
            /// <para>
            /// For nodes that support DMX outputs with multiple protocols.
            /// </para>
            /// </summary>
            AcAcnSel0 = 0x70, //page 35-36
            /// <summary>
            /// The sACN protocol-select group is 0x7n. For example, 0x73 selects sACN on port 3.
            /// </summary>
            AcAcnSel1 = 0x71, //page 35-36
            AcAcnSel2 = 0x72, //page 35-36
            AcAcnSel3 = 0x73, //page 35-36
            /// <summary>
            /// Clear DMX Outputput buffer.
            /// </summary>
            AcClearOp0 = 0x90, //page 35-36
            /// <summary>
            /// The clear-output group is 0x9n. The high nibbles 0x4 and 0x8 are not used by any
            /// member of this enum.
            /// </summary>
            AcClearOp1 = 0x91, //page 35-36
            AcClearOp2 = 0x92, //page 35-36
            AcClearOp3 = 0x93, //page 35-36
            /// <summary>
            /// Set ouput style to DELTA.
            /// <para>
            /// For nodes that implement primary/secondary operation to facilitate DMX continuity.
            /// </para>
            /// </summary>
            AcStyleDelta0 = 0xA0, //page 35-36
            /// <summary>
            /// The delta output-style group is 0xAn.
            /// </summary>
            AcStyleDelta1 = 0xA1, //page 35-36
            AcStyleDelta2 = 0xA2, //page 35-36
            AcStyleDelta3 = 0xA3, //page 35-36
            /// <summary>
            /// Set ouput style to CONSTANT.
            /// <para>
            /// For nodes that implement primary/secondary operation to facilitate DMX continuity.
            /// </para>
            /// </summary>
            AcStyleConstant0 = 0xB0, //page 35-36
            /// <summary>
            /// The constant output-style group is 0xBn, one high nibble above delta.
            /// </summary>
            AcStyleConstant1 = 0xB1, //page 35-36
            AcStyleConstant2 = 0xB2, //page 35-36
            AcStyleConstant3 = 0xB3, //page 35-36
            /// <summary>
            /// Enable RDM for this port.
            /// </summary>
            AcRdmEnable0 = 0xC0, //page 35-36
            /// <summary>
            /// The RDM-enable group is 0xCn.
            /// </summary>
            AcRdmEnable1 = 0xC1, //page 35-36
            AcRdmEnable2 = 0xC2, //page 35-36
            AcRdmEnable3 = 0xC3, //page 35-36
            /// <summary>
            /// Disable RDM for this port.
            /// </summary>
            AcRdmDisable0 = 0xD0, //page 35-36
            /// <summary>
            /// The RDM-disable group is 0xDn, the counterpart of the 0xCn enable group.
            /// </summary>
            AcRdmDisable1 = 0xD1, //page 35-36
            AcRdmDisable2 = 0xD2, //page 35-36
            AcRdmDisable3 = 0xD3, //page 35-36
        }

        /// <summary>
        /// Enumeration for Art-Net Style Codes as per page 23 
        /// </summary>
        public enum SyleCodes : byte
        {
            /// <summary>
            /// Style code indicates this device is a DMX to / from Art-Net device
            /// </summary>
            StyleNode = 0x00,
            /// <summary>
            /// Style code indicates this device is a lighting console
            /// </summary>
            StyleController = 0x01,
            /// <summary>
            /// Style code indicates this device is a media server
            /// </summary>
            StyleMedia = 0x02,
            /// <summary>
            /// Style code indicates this device is a routing device
            /// </summary>
            StyleRoute = 0x03,
            /// <summary>
            /// Style code indicates this device is a Backup device
            /// </summary>
            StyleBackup = 0x04,
            /// <summary>
            /// Style code indicates this device is a configuration or diagnostic tool
            /// </summary>
            StyleConfig = 0x05,
            /// <summary>
            /// Style code indicates this device is a visualiser
            /// </summary>
            StyleVisual = 0x06
        }

        /// <summary>
        /// Disanostic priorities as per page 45
        /// </summary>
        public enum DiganisticPriorityCodes : byte
        {
            /// <summary>
            /// Low priority message.
            /// </summary>
            DpLow = 0x10,
            /// <summary>
            /// Medium priority message
            /// </summary>
            DpMed = 0x40,
            /// <summary>
            /// High priority message.
            /// </summary>
            DpHigh = 0x80,
            /// <summary>
            /// Critical priority message.
            /// </summary>
            DpCritical = 0xe0,
            /// <summary>
            /// Volatile message. Messages of this type are displayed on a single line in the DMX -> Net software’s ‘Diagnostics’ tab.
            /// </summary>
            DpVol = 0xf0,
            /// <summary>
            /// No values are freely available to nodes
            /// </summary>
            DpNone = 0xff
        }

        /// <summary>
        /// The TOD completition Code, as per page 72
        /// </summary>
        public enum TODCommand : byte
        {
            /// <summary>
            /// This packet contains the full TOD. ActPort is ignored 
            /// </summary>
            TodFull = 0x00,
            /// <summary>
            /// The Art-Net port was incorrect. ActPort ignored
            /// </summary>
            TodNak = 0xff
        }

        /// <summary>
        /// TOD Control Command as per page 72
        /// </summary>
        public enum TODControlCommand : byte
        {
            /// <summary>
            /// Ignore this field.
            /// </summary>
            AtcNone = 0x00,
            /// <summary>
            /// Send ArtTodRequest.
            /// </summary>
            AtcFlush = 0x01
        }

        /// <summary>
        /// ArtIpProg Command field bits
        /// </summary>
        [Flags]
        public enum IPProgCommandFlags : byte
        {
            Port = 0x01,
            SubnetMask = 0x02,
            IPAddress = 0x04,
            SetToDefault = 0x08,
            Gateway = 0x10,
            EnableDHCP = 0x40,
            PROGRAM = 0x80,
        }

        /// <summary>
        /// ArtRDM Command Codes as per page 67
        /// </summary>
        public enum ArtRDMCommand
        {
            /// <summary>
            /// Process the ArtRdm packet. This code is the only code defined for version one.
            /// </summary>
            ArProcess = 0x00
        }

        /// <summary>
        /// The defined keycodes as per page 95
        /// </summary>
        public enum ArtTriggerKeys
        {
            /// <summary>
            /// The 'key code' is a printable ASCII character stored in 'SubKey'. All other fields are ignored.
            /// </summary>
            KeyAscii = 0x00,
            /// <summary>
            /// Start named Macro. Macro number is stored in 'SubKey', Various media servers reserve macro ranges for particular applications.
            /// </summary>
            KeyMacro = 0x01,
            /// <summary>
            /// This is a product specific soft key defined by the manufacturer.
            /// </summary>
            KeySoft = 0x02,
            /// <summary>
            /// Start named Show, Show number is stored in 'SubKey'. Various media servers reserve show ranges for particular applications.
            /// </summary>
            KeyShow = 0x03,
        }

        /// <summary>
        /// Turns a raw opcode into a readable name for logs. Values that are not defined still
        /// produce text; this method never throws for them.
        /// </summary>
        internal static string GetOpCodeDescription(UInt16 opCode)
        {
            // The argument is UInt16, which matches the ushort underlying type of OpCodes.
            // Enum.IsDefined throws ArgumentException when the value's type differs from the
            // enum's underlying type, so passing an int here would throw instead of returning
            // false.
            if (Enum.IsDefined(typeof(OpCodes), opCode))
                return Enum.GetName(typeof(OpCodes), opCode);
            // X4 pads the value to four hex digits. For example, 0x50 becomes "Unknown OpCode:
            // 0x0050".
            return $"Unknown OpCode: 0x{opCode:X4}";
        }

    }
}
