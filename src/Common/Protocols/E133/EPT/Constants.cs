
/*
 * Holds the EPT vector numbers twice, as plain constants and as enums whose members are defined
 * from those constants, so the two forms cannot drift apart. A status-message string length limit
 * sits alongside them.
 */
namespace QuataNex.Common.Protocols.E133.EPT {
    public static class Constants {
        /// <summary>
        /// 0x0400 is 1024.
        /// </summary>
        public const int StatusMessageMaximumStringLength = 0x0400;

        public const uint VECTOR_EPT_DATA = 0x0000_0001;
        public const uint VECTOR_EPT_STATUS = 0x0000_0002;

        public enum EPT_VECTORS :uint {
            DATA = VECTOR_EPT_DATA,
            STATUS = VECTOR_EPT_STATUS
        }

        public const ushort VECTOR_EPT_STATUS_UNKNOWN_CID = 0x0001;
        public const ushort VECTOR_EPT_STATUS_UNKNOWN_VECTOR = 0x0002;

        public enum EPT_STATUS_VECTORS : ushort {
            UNKNOWN_CID = VECTOR_EPT_STATUS_UNKNOWN_CID,
            UNKNOWN_VECTOR = VECTOR_EPT_STATUS_UNKNOWN_VECTOR
        }
    }
}
