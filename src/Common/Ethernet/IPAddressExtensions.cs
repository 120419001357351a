using System.Net;

namespace QuataNex.Common.Ethernet
{
    public static class IPAddressExtensions
    {
        /// <summary>
        /// The subnet directed broadcast address: the host part under the mask set to all ones.
        /// </summary>
        public static IPv4Address GetBroadcastAddress(this IPAddress address, IPAddress mask)
        {
            return new IPv4Address(new IPv4Address(address).Address | ~new IPv4Address(mask).Address);
        }

        /// <summary>
        /// True when the host part under the mask is all ones, the limited broadcast included.
        /// </summary>
        public static bool IsBroadcastAddress(this IPAddress address, IPAddress mask)
        {
            return Helper.IsBroadcastAddress(address, new IPv4Address(mask));
        }

        public static IPv4Address Plus(this IPv4Address address, int count)
        {
            return new IPv4Address((uint)(address.Address + count));
        }

        /// <summary>
        /// The prefix length of a subnet mask, e.g. 255.255.0.0 gives 16.
        /// </summary>
        public static byte CIDRNotation(this IPv4Address mask)
        {
            uint value = mask.Address;
            byte bits = 0;
            while (bits < 32 && (value & (0x80000000u >> bits)) != 0)
                bits++;
            return bits;
        }

        /// <summary>
        /// The subnet mask for a prefix length, e.g. 8 gives 255.0.0.0.
        /// </summary>
        public static IPv4Address SubNetAddressFromCIDR(this IPv4Address address, byte cidr)
        {
            return new IPv4Address(cidr == 0 ? 0u : cidr >= 32 ? 0xFFFFFFFFu : ~(0xFFFFFFFFu >> cidr));
        }

        /// <summary>
        /// True for a host address that can be set with this prefix length: prefix 1 to 32, not in
        /// 0.x.x.x, loopback, multicast or reserved, and not the network or broadcast address of its subnet.
        /// </summary>
        public static bool IsValidIPv4(this uint address, byte cidr)
        {
            if (cidr < 1 || cidr > 32)
                return false;
            byte first = (byte)(address >> 24);
            if (first == 0 || first == 127 || first >= 224)
                return false;
            if (cidr >= 31)
                return true;
            uint host = 0xFFFFFFFFu >> cidr;
            return (address & host) != 0 && (address & host) != host;
        }
    }
}
