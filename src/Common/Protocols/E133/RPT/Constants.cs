/*
 * Holds the RPT constants: broadcast endpoint and UID values, PDU vectors, status codes, endpoint
 * and client type codes, and discovery state values. Several groups appear both as loose constants
 * and as enums with the same numbers, so a change to one must be made to the other.
 */
using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E133.RPT
{
    public static class Constants
    {
        /// <summary>
        /// Endpoint 0 is the null endpoint and 0xFFFF is broadcast, the two ends of the 16-bit
        /// endpoint range.
        /// </summary>
        public const ushort NULL_ENDPOINT = 0x0000;
        public const ushort BROADCAST_ENDPOINT = 0xFFFF;

        /// <summary>
        /// Broadcast UIDs are 48-bit values with the manufacturer in the top 16 bits, so
        /// 0xFFFC_FFFF_FFFF is manufacturer 0xFFFC with device 0xFFFFFFFF.
        /// </summary>
        public const ulong RPT_ALL_CONTROLLERS = 0xFFFC_FFFF_FFFF;
        /// <summary>
        /// Built from the 48-bit value above, so the constant and the UID object cannot disagree.
        /// </summary>
        public static readonly RdmUid RptAllControllers = new RdmUid(RPT_ALL_CONTROLLERS);

        /// <summary>
        /// Only the UID object built from this value is public.
        /// </summary>
        private const ulong RPT_ALL_DEVICES = 0xFFFD_FFFF_FFFF;
        public static readonly RdmUid RptAllDevices = new RdmUid(RPT_ALL_DEVICES);

        public const ulong RPT_ALL_MID_DEVICES = 0xFFFF_FFFF_FFFE;

        /// <summary>
        /// Unlike RPT_ALL_MID_DEVICES, this value has its low 17 bits clear.
        /// </summary>
        public const ulong RptAllMidDevicesMask = 0xfffffffe0000;

        public const uint VECTOR_RPT_REQUEST = 0x00000001;
        public const uint VECTOR_RPT_STATUS = 0x00000002;
        public const uint VECTOR_RPT_NOTIFICATION = 0x00000003;

        /// <summary>
        /// Mirrors the three VECTOR_RPT_* constants value for value.
        /// </summary>
        public enum RPT_VECTORS : uint
        {
            REQUEST = 0x00000001,
            STATUS = 0x00000002,
            NOTIFICATION = 0x00000003,
        }

        public const uint VECTOR_REQUEST_RDM_CMD = 0x00000001;

        public const ushort VECTOR_RPT_STATUS_UNKNOWN_RPT_UID = 0x0001;
        public const ushort VECTOR_RPT_STATUS_RDM_TIMEOUT = 0x0002;
        public const ushort VECTOR_RPT_STATUS_RDM_INVALID_RESPONSE = 0x0003;
        public const ushort VECTOR_RPT_STATUS_UNKNOWN_RDM_UID = 0x0004;
        public const ushort VECTOR_RPT_STATUS_UNKNOWN_ENDPOINT = 0x0005;
        public const ushort VECTOR_RPT_STATUS_BROADCAST_COMPLETE = 0x0006;
        public const ushort VECTOR_RPT_STATUS_UNKNOWN_VECTOR = 0x0007;
        public const ushort VECTOR_RPT_STATUS_INVALID_MESSAGE = 0x0008;
        public const ushort VECTOR_RPT_STATUS_INVALID_COMMAND_CLASS = 0x0009;

        /// <summary>
        /// Mirrors the VECTOR_RPT_STATUS_* constants, from 1 to 9.
        /// </summary>
        public enum RPT_STATUS_VECTORS : ushort
        {
            UNKNOWN_RPT_UID = 0x0001,
            RDM_TIMEOUT = 0x0002,
            RDM_INVALID_RESPONSE = 0x0003,
            UNKNOWN_RDM_UID = 0x0004,
            UNKNOWN_ENDPOINT = 0x0005,
            BROADCAST_COMPLETE = 0x0006,
            UNKNOWN_VECTOR = 0x0007,
            INVALID_MESSAGE = 0x0008,
            INVALID_COMMAND_CLASS = 0x0009,
        }

        public const uint VECTOR_NOTIFICATION_RDM_CMD = 0x00000001;

        public enum EndpointType : byte
        {
            VIRTUAL = 0x00,
            PHYSICAL = 0x01,
        }


        public enum EndpointMode : byte
        {
            DISABLED = 0x00,
            INPUT = 0x01,
            OUTPUT = 0x02,
        }


        // Defined in Draft-E133 Standards Document
        public const byte VECTOR_RDM_CMD_RDM_DATA = 0xCC;
        public const byte RPT_CLIENT_TYPE_DEVICE = 0x00;
        public const byte RPT_CLIENT_TYPE_CONTROLLER = 0x01;

        /// <summary>
        /// Mirrors the two RPT_CLIENT_TYPE_* byte constants.
        /// </summary>
        public enum RPT_CLIENT_TYPE : byte
        {
            DEVICE = 0x00,
            CONTROLLER = 0x01,
        }

        public const int StatusMessageMaximumStringLength = 1024;

        /// <summary>
        /// The discovery state values are 0, 1, 2 and 4; 3 is not used.
        /// </summary>
        public const byte DISCOVERY_INCOMPELTE = 0x00;
        public const byte DISCOVERY_INCREMENTAL = 0x01;
        public const byte DISCOVERY_FULL = 0x02;
        public const byte DISCOVERY_NOT_ACTIVE = 0x04;


        /// <summary>
        /// These two values reserve the ends of the 16-bit count range for the incomplete and
        /// unknown states.
        /// </summary>
        public const ushort DISCOVERY_COUNT_INCOMPLETE = 0x0000;
        public const ushort DISCOVERY_COUNT_UNKNOWN = 0xffff;
    }
}
