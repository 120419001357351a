/*
 * Holds JESE constants: a one-byte header length, an extended label byte, and the byte codes of
 * the JeseCI command set.
 */
namespace QuataNex.Common.USB.JESE {
    public static class Constants {
        public const byte JESE_HEADER_LENGTH = 1;
        public const byte JESE_EXTENDED_LABEL = 0x58;

        /// <summary>
        /// Codes are not contiguous. No member is defined for values such as 0x05 to 0x0b or 0x26
        /// to 0x27, so casting an arbitrary byte to JeseCI can give an unnamed value. Matching Get
        /// and Set codes are adjacent with Get first, for example GetFrRate 0x11 and SetFrRate
        /// 0x12.
        /// </summary>
        public enum JeseCI : byte {
            NamePlate = 0x00,
            HW_VerGet = 0x01,
            FW_VerGet = 0x02,
            SerialGet = 0x03,
            UniqueGet = 0x04,
            OverideID = 0x0c,
            RestoreID = 0x0d,
            GetFrRate = 0x11,
            SetFrRate = 0x12,
            GetMkTime = 0x13,
            SetMkTime = 0x14,
            GetBkTime = 0x15,
            SetBkTime = 0x16,
            GetWaitRX = 0x17,
            SetWaitRX = 0x18,
            SingleTX = 0x21,
            RepeatTX = 0x22,
            FinishTX = 0x23,
            ResumeTX = 0x24,
            SetLevel = 0x25,
            SingleRX = 0x28,
            ResetList = 0x30,
            AddToList = 0x31,
            DiscoMask = 0x32,
            DiscoAuto = 0x33,
            DiscoStat = 0x34,
            RemoteUID = 0x35,
            RemoteRaw = 0x37,
            RemoteGet = 0x38,
            RemoteSet = 0x39,
            QueuedGet = 0x3a,
            SetFilter = 0x3d,
            LoadPage = 0x41,
            Reconfig = 0x42,
            GetRegKey = 0x43,
            SetRegKey = 0x44,

            /// <summary>
            /// FW_Build stands alone at 0x4f, apart from the 0x41 to 0x44 block.
            /// </summary>
            FW_Build = 0x4f
        }
    }
}
