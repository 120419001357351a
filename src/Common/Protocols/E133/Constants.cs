using System;

namespace QuataNex.Common.Protocols.E133
{
    public static class Constants
    {
        /// <summary>
        /// This service provides a mapping between an endpoint name prefix with a 
        /// receive scope association and a TCP port
        /// </summary>
        public const string E133_DNSSD_SRV_TYPE = "_draft-e133._tcp";
        /// <summary>
        /// The default receive scope association
        /// </summary>
        public const string E133_DEFAULT_SCOPE = "default";
        /// <summary>
        /// The default domain of Dynamic Configuration
        /// </summary>
        public const string E133_DEFAULT_DOMAIN = "local";

        public const string E133_DNSSD_TXTVERS = "1";

        /// <summary>
        /// Protocol version of this implementation
        /// </summary>
        public const ushort E133_VERSION = 0x0001;

        public const uint VECTOR_ROOT_LLRP = 0x0000_000A;
        public const uint VECTOR_ROOT_RPT = 0x0000_0005;
        public const uint VECTOR_ROOT_BROKER = 0x0000_0009;
        public const uint VECTOR_ROOT_EPT = 0x0000_000B;

        /// <summary>
        /// Fixed entry sizes for static configuration records; the IPv6 entry is 12 bytes longer
        /// than the IPv4 one, matching 16 versus 4 address bytes.
        /// </summary>
        public const int StaticConfigurationIpV4EntryLength = 70;
        public const int StaticConfigurationIpV6EntryLength = 82;
        public const int SCOPE_LENGTH = 63;
        public const int DNS_SEARCH_DOMAIN_LENGTH = 231;

        /// <summary>
        /// Stored as ticks, so compare against tick-based times, not milliseconds; the timeout is
        /// three heartbeat intervals (45 s = 3 x 15 s).
        /// </summary>
        public static long E133_TCP_HEARTBEAT_INTERVAL = TimeSpan.FromSeconds(15).Ticks;
        public static long E133_HEARTBEAT_TIMEOUT = TimeSpan.FromSeconds(45).Ticks;

        public static long E133_CONTROLLER_BACKOFF = TimeSpan.FromSeconds(6).Ticks;

        /// <summary>
        /// The values match VECTOR_ROOT_RPT and VECTOR_ROOT_EPT.
        /// </summary>
        public enum RdmNetClientProtocol : uint 
        {
            RPT = 0x00000005,
            EPT = 0x0000000B,
        }

        /// <summary>
        /// Manufacturer 0xFFFC with an all-ones device id gives the same UID as the RPT.Constants
        /// value 0xFFFC_FFFF_FFFF.
        /// </summary>
        public static QuataNex.Common.Protocols.E120.RdmUid RPT_ALL_CONTROLLERS =
            new E120.RdmUid(0xFFFC, 0xFFFF_FFFF);

        public static QuataNex.Common.Protocols.E120.RdmUid RPT_ALL_DEVICES =
            new E120.RdmUid(0xFFFD, 0xFFFF_FFFF);

    }
}
