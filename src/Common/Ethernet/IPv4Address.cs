using System;
using System.Net;

namespace QuataNex.Common.Ethernet
{
    /// <summary>
    /// An IPv4 address that also offers its numeric value (first octet in the high byte).
    /// Equals and GetHashCode stay those of IPAddress, so it mixes with IPAddress keys.
    /// </summary>
    public class IPv4Address : IPAddress
    {
        public static readonly IPv4Address Zero = new IPv4Address(0);

        public static readonly IPv4Address AllSystemsGroup = new IPv4Address(224, 0, 0, 1);

        public IPv4Address(byte[] address)
            : base(address)
        {
        }

        public IPv4Address(byte a, byte b, byte c, byte d)
            : base(new byte[] { a, b, c, d })
        {
        }

        public IPv4Address(uint address)
            : base(new byte[] { (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)address })
        {
        }

        public IPv4Address(IPAddress address)
            : base(address.GetAddressBytes())
        {
        }

        /// <summary>
        /// The numeric value of the address, 10.0.0.1 = 0x0A000001.
        /// </summary>
        public new uint Address
        {
            get
            {
                byte[] b = GetAddressBytes();
                return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
            }
        }

        /// <summary>
        /// True for class D (multicast) addresses, 224.0.0.0 to 239.255.255.255.
        /// </summary>
        public bool IsGroupAddress
        {
            get { return (GetAddressBytes()[0] & 0xF0) == 0xE0; }
        }

        public static IPv4Address AddOne(IPAddress address)
        {
            return new IPv4Address(new IPv4Address(address).Address + 1);
        }
    }
}
