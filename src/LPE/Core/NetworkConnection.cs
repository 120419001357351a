/*
 * Declares contracts for a network connection and a raw adapter. The connection reports its MAC
 * and its IPv4 and IPv6 settings, and it controls DHCP, zero-configuration and static addressing.
 * The raw adapter starts and stops listening and sends raw bytes or packets. A byte enum reports
 * the outcome of a network card search.
 */
using QuataNex.Common.Ethernet;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace QuataNex.LPE.Core {

    public interface INetworkConnection {
        PhysicalAddress MAC { get; }
        ulong MACValue { get; }

        IPv4Address IPv4Address { get; }
        IPv4Address IPv4SubnetMask { get; }
        IPv4Address IPv4Gateway { get; }

        IPv6Address IPv6Address { get; }
        int IPv6PrefixLength { get; }

        IReadOnlyCollection<IPAddress> UnicastAddresses { get; }

        QuataNex.Common.Protocols.E120.Constants.DHCPMode DHCPMode { get; }
        bool SupportsDHCP { get; }
        bool EnableDHCP();
        void DisableDHCP();
        void RenewDHCP();
        void ReleaseDHCP();

        bool SupportsZeroConf { get; }
        bool IsZeroConfEnabled { get; }
        bool EnableZeroConf();
        void DisableZeroConf();

        /// <summary>
        /// The gateway argument is optional and defaults to null. The method returns a Task, which
        /// callers can await.
        /// </summary>
        Task SetStaticIPAddress(IPAddress Address, IPAddress SubNetMark, IPAddress GatewayAddress = null);
    }

    public interface IRawNetworkAdaptorConnection {
        string AdapterName();
        void StartListening();
        bool IsListening();
        void StopListening();
        void TransmitRawPacket(byte[] data);
        void TransmitPacket(TransmitPacket packet);
        bool ReceivePackets();
        int Index { get; }
    }

    /// <summary>
    /// Values 0 to 2 describe how many cards were found, while each value from 0x10 to 0x80 is a
    /// single distinct bit. Combining a bit with a count by OR, as in 0x40 | 1 = 0x41, therefore
    /// gives a value with no named member.
    /// </summary>
    public enum NetworkCardSearchResult : byte {
        NoCardsFound = 0,
        OneCardFound = 1,
        MultipleCardsFound = 2,
        DiscoveryPending = 0x10,
        UnknownException = 0x20,
        CachedResults = 0x40,
        DriverNotFound = 0x80
    }
}
