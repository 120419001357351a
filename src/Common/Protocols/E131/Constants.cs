namespace QuataNex.Common.Protocols.E131
{
    using Ethernet;

    public static class Constants
    {
        /// <summary>
        /// Root-layer vector values. The sAcnPacket constructor builds a framing PDU only for DATA.
        /// </summary>
        public enum SACN_ROOT_VECTORS : uint
        {
            DATA = 0x04,
            EXTENDED = 0x08
        }

        // E1.17 Root Layer Vector value in PDU defininig packet as Data PDU
        public const uint VECTOR_ROOT_E131_DATA = 0x00000004;

        // E1.17 Root Layer Vector value in PDU defininig packet as Extended PDU
        public const uint VECTOR_ROOT_E131_EXTENDED = 0x00000008;

        // E1.17 Root Layer PDU Vector value in PDU to define Framing layer PDU as Data PDU
        public const uint VECTOR_E131_DATA_PACKET = 0x00000002;

        // E1.17 Root Layer PDU Vector value in PDU to define Framing layer PDU as Synchronisation PDU
        public const uint VECTOR_E131_EXTENDED_SYNCHRONIZATION = 0x00000001;

        // E1.17 Root Layer PDU Vector value in PDU to define Framing layer PDU as Discovery PDU
        public const uint VECTOR_E131_EXTENDED_DISCOVERY = 0x00000002;

        // E1.17 Discovery Layer Vector indicating is a universe discovery packet list of universes
        public const uint VECTOR_UNIVERSE_DISCOVERY_UNIVERSE_LIST = 0x00000001;

        // The universe number on which universe discovery packets are sent
        public const ushort E131_DISCOVERY_UNIVERSE = 64214;

        // E1.17 DMP Layer PDU vector value defining PDU as Set Property Vector
        public const byte VECTOR_DMP_SET_PROPERTY = 0x02;

        // The default port used for the general data communications on. 
        public const ushort E131_MULTICAST_PORT = 5568;

        // The default priority for data packets.
        public const byte DEFAULT_PRIORITY = 100;

        public static IPv4Address GetGroupAddressForUniverse(ushort universe)
        {
            return new IPv4Address(new byte[] { 239, 255, (byte)(universe >> 8), (byte)universe });
        }
    }
}
