/*
 * Holds the byte values, lengths and labels used to frame and address messages for the USB DMX
 * interfaces, with label sets mirrored for a first and a second port.
 */
namespace QuataNex.Common.USB.ENTTEC
{
    public static class ENTTEC_Constants
    {
        /// <summary>
        /// A packet is bracketed by this start byte and the end byte below.
        /// </summary>
        public const byte ENTTEC_PACKET_START = 0x7E;
        public const byte ENTTEC_PACKET_END = 0xE7;

        /// <summary>
        /// Header layout: start byte at offset 0, label at 1, payload length low byte at 2 and high
        /// byte at 3, so a 513-byte payload stores 0x01 then 0x02.
        /// </summary>
        public const byte ENTTEC_HEADER_LENGTH = 4;
        public const byte ENTTEC_FOOTER_LENGTH = 1;
        public const byte ENTTEC_LABEL_OFFSET = 1;
        public const byte ENTTEC_LENGTH_LO_OFFSET = 2;
        public const byte ENTTEC_LENGTH_HI_OFFSET = 3;

        public const string ENTTEC_DMX_USB_PRO_MK1_DESCRIPTION = "DMX USB PRO";
        public const string ENTTEC_DMX_USB_PRO_MK2_DESCRIPTION = "DMX USB PRO Mk2";

        public const string JESE_DMX_TRI_MK1 = "DMX-TRI MK1";
        public const string JESE_RDM_TRU_MK1 = "RDM-TRI MK1";

        /// <summary>
        /// A DMX buffer holds the start code before the slots, so 512 slots need 513 bytes and the
        /// 24-slot minimum needs 25.
        /// </summary>
        public const int DMX_MAX_PAYLOAD = 512;
        public const int DMX_MAX_BUFFER = DMX_MAX_PAYLOAD + 1;

        public const int DMX_MIN_PAYLOAD = 24;
        public const int DMX_MIN_BUFFER = DMX_MIN_PAYLOAD + 1;

        public const byte DMX_START_CODE = 0x00;

        /// <summary>
        /// Packet bounds add the 4-byte header and 1-byte footer to the payload bounds: 0 plus 5
        /// gives 5 and 600 plus 5 gives 605; ushort matches the two length bytes.
        /// </summary>
        public const ushort ENTTEC_PAYLOAD_MIN_LENGTH = 0;
        public const ushort ENTTEC_PAYLOAD_MAX_LENGTH = 600;
        public const ushort ENTTEC_PACKET_MIN_LENGTH = 5;
        public const ushort ENTTEC_PACKET_MAX_LENGTH = 605;

        /// <summary>
        /// The key is kept both as a number and as a byte array; a change to one must be repeated
        /// in the other.
        /// </summary>
        public const uint ENTTEC_API_KEY = 0x00000000;

        public static readonly byte[] ENTTEC_API_KEY_ARRAY = { 0x00, 0x00, 0x00, 0x00 };

        #region Enums

        /// <summary>
        /// Port-specific operations come in pairs, the _1 value for the first port and the _2 value
        /// for the second; the two enums below repeat these values per port.
        /// </summary>
        public enum ENTTEC_LABEL : byte
        {
            GET_SERIAL_NUMBER = 0x0a,

            SET_API_KEY = 0x0d,

            GET_HARDWARE_VERSION = 0x0e,

            GET_PORT_PARAMETERS_1 = 0x03,
            GET_PORT_PARAMETERS_2 = 0x9f,

            SET_PORT_PARAMETERS_1 = 0x04,
            SET_PORT_PARAMETERS_2 = 0xe9,
            GET_PORT_ASSIGNMENT = 0xd7,
            SET_PORT_ASSIGNMENT = 0xda,

            MEM_GET_NON_VOLATILE = 0xde,
            MEM_WRITE = 0x86,
            MEM_READ = 0xba,

            DMX_RECEIVED_PACKET_1 = 0x05,
            DMX_RECEIVED_PACKET_2 = 0x9c,

            DMX_SEND_PACKET_1 = 0x06,
            DMX_SEND_PACKET_2 = 0x84,

            DMX_ON_CHANGE_REQUEST_1 = 0x08,
            DMX_ON_CHANGE_REQUEST_2 = 0x98,

            DMX_CHANGE_OF_STATE_1 = 0x09,
            DMX_CHANGE_OF_STATE_2 = 0x8c,

            RDM_SEND_PACKET_1 = 0x07,
            RDM_SEND_PACKET_2 = 0xb4,

            RDM_DISC_REQUEST_1 = 0x0b,
            RDM_DISC_REQUEST_2 = 0xdf,

            RDM_TIMEOUT_1 = 0x0c,
            RDM_TIMEOUT_2 = 0x93,

            MIDI_RECEIVED_PACKET_1 = 0xe2,

            MIDI_SEND_PACKET_1 = 0xe0,

            // JESE Specific
            JESE_EXTENTION_COMMAND = 0x58,
        }

        public enum ENTTEC_LABEL_PORT_1 : byte
        {
            ENTTEC_LABEL_GET_PORT_PARAMETERS    = 0x03,
            ENTTEC_LABEL_SET_PORT_PARAMETERS    = 0x04,
            /// <summary>
            /// Port assignment uses the same two labels in both port enums, so these values alone
            /// do not tell the ports apart.
            /// </summary>
            ENTTEC_LABEL_GET_PORT_ASSIGNMENT    = 0xd7,
            ENTTEC_LABEL_SET_PORT_ASSIGNMENT    = 0xda,
            ENTTEC_LABEL_DMX_RECEIVED_PACKET    = 0x05,
            ENTTEC_LABEL_DMX_SEND_PACKET        = 0x06,
            ENTTEC_LABEL_DMX_ON_CHANGE_REQUEST  = 0x08,
            ENTTEC_LABEL_DMX_CHANGE_OF_STATE    = 0x09,
            ENTTEC_LABEL_RDM_SEND_PACKET        = 0x07,
            ENTTEC_LABEL_RDM_DISC_REQUEST       = 0x0b,
            ENTTEC_LABEL_RDM_TIMEOUT            = 0x0c,
        }

        public enum ENTTEC_LABEL_PORT_2 : byte
        {
            ENTTEC_LABEL_GET_PORT_PARAMETERS = 0x9f,
            ENTTEC_LABEL_SET_PORT_PARAMETERS = 0xe9,
            ENTTEC_LABEL_GET_PORT_ASSIGNMENT = 0xd7,
            ENTTEC_LABEL_SET_PORT_ASSIGNMENT = 0xda,
            ENTTEC_LABEL_DMX_RECEIVED_PACKET = 0x9c,
            ENTTEC_LABEL_DMX_SEND_PACKET = 0x84,
            ENTTEC_LABEL_DMX_ON_CHANGE_REQUEST = 0x98,
            ENTTEC_LABEL_DMX_CHANGE_OF_STATE = 0x8c,
            ENTTEC_LABEL_RDM_SEND_PACKET = 0xb4,
            ENTTEC_LABEL_RDM_DISC_REQUEST = 0xdf,
            ENTTEC_LABEL_RDM_TIMEOUT = 0x93,
        }

        /// <summary>
        /// Sub-command codes are full 32-bit values, not single bytes like the labels.
        /// </summary>
        public enum ENTTEC_NON_VOL_SUB_COMMAND : int
        {
            SECTOR_ERASE = 0x45535245,
            BLOCK_ERASE = 0x45415245,
            WRITE = 0x54495257,
            START = 0x52415453,
            STOP = 0x504F5453,
        }

        #endregion

    } /* end of class ENTTEC_Constants */

} //end of namespace QuataNex.Common.USB.ENTTEC
