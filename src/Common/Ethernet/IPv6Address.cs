using System.Net;

namespace QuataNex.Common.Ethernet
{
    public class IPv6Address : IPAddress
    {
        public IPv6Address(byte[] address)
            : base(address)
        {
        }

        /// <summary>
        /// Rebuilds the address from its raw bytes, so any IPv6 scope id on the source address is
        /// dropped.
        /// </summary>
        public IPv6Address(IPAddress address)
            : base(address.GetAddressBytes())
        {
        }
    }
}
