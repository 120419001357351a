/*
 * Holds the 16-bit codes of the broker layer. BROKER_VECTORS selects the broker PDU type,
 * ConnectionCodes is what a connect reply carries, and DisconectReasons is what a disconnect
 * carries.
 */
namespace QuataNex.Common.Protocols.E133.Broker
{
    public static class Constants
    {
        /// <summary>
        /// Each broker PDU class passes one of these to the BrokerPdu constructor, which fixes its
        /// vector.
        /// </summary>
        public enum BROKER_VECTORS : ushort
        {
            CONNECT = 0x0001,
            CONNECT_REPLY = 0x0002,
            CLIENT_ENTRY_UPDATE = 0x0003,
            REDIRECT_V4 = 0x0004,
            REDIRECT_V6 = 0x0005,
            REQUEST_CLIENT_LIST = 0x0006,
            CONNECTED_CLIENT_LIST = 0x0007,
            CLIENT_ADD = 0x0008,
            CLIENT_REMOVE = 0x0009,
            CLIENT_ENTRY_CHANGE = 0x000A,
            REQUEST_DYNAMIC_UIDS = 0x000B,
            ASSIGNED_DYNAMIC_UIDS = 0x000C,
            FETCH_DYNAMIC_UID_LIST = 0x000D,
            DISCONNECT = 0x000E,
            NULL = 0x000F,
        }

        /// <summary>
        /// The PDU classes keep these as raw ushort fields and only cast them, so a received value
        /// missing from this list still reads but has no name.
        /// </summary>
        public enum ConnectionCodes : ushort
        {
            OK = 0x0000,
            ScopeMismatch = 0x0001,
            CapacityExceeded = 0x0002,
            DuplicateUid = 0x0003,
            InvalidClientEntry = 0x0004,
            InvalidUid = 0x0005,
        }

        public enum DisconectReasons : ushort
        {
            Shutdown = 0x0000,
            CapacityExhausted = 0x0001,
            HardwareFault = 0x0002,
            SoftwareFault = 0x0003,
            SoftwareReset = 0x0004,
            IncorrectScope = 0x0005,
            RptReconfigure = 0x0006,
            LlrpReconfigure = 0x0007,
            UserReconfigure = 0x0008,
        }
    }
}
