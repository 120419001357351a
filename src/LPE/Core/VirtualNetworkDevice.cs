/*
 * Declares a dual-stack mode enum and the contracts for a virtual network device and its stacks. A
 * device exposes its stacks, IPv4 and IPv6 support and product details, and it is ticked. Each
 * stack is also a network connection and a managed tick. It adds packet intake, multicast
 * subscriptions, a transmit delay, ARP, TCP, UDP, ICMP and IGMP layers, connection state, a log
 * and a link to its host device.
 */
using log4net;
using QuataNex.Common;
using QuataNex.Common.Protocols.E120;
using QuataNex.Common.Ticks;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using QuataNex.LPE.Core.NetworkStacks;
using QuataNex.LPE.Core.NetworkStacks.TCP;
using QuataNex.LPE.Core.Protocols.HTTP;
using QuataNex.LPE.Core.Protocols.HTTP.WebServices;
using QuataNex.Common.Ethernet;
using System.Buffers.Binary;

namespace QuataNex.LPE.Core {
    public enum DualStackMode {
        IPv4,
        IPv6,
        Both,
        /// <summary>
        /// Offline is set explicitly to -1, so it lies outside the 0 to 2 range of the other
        /// members and sorts below them.
        /// </summary>
        Offline = -1
    }

    public interface IVirtualNetworkDevice: INode, IPacketCounters,ITick {

        IReadOnlyList<IVirtualNetworkStack> NetworkStacks { get; }

        bool SupportsIPv4 { get; }
        bool SupportsIPv6 { get; }

        string ManufacturerName { get; }
        string ModelName { get; }
        string FirmwareVersion { get; }
        decimal FirmwareVersionNumber { get; }
    }

    public interface IVirtualNetworkStack : INetworkConnection, IManagedTick {

        void OnPacketRx(ReceivedPacket e);

        IReadOnlyCollection<IPAddress> GetMulticastSubscriptions();

        bool IsSubscribedToMulticastAddress(IPAddress groupAddress);

        void SubscribeToMulticastAddress(IPAddress groupAddress);
        void UnsubscribeToMulticastAddress(IPAddress groupAddress);

        int TransmitPacketDelay { get; set; }

        DualStackMode StackMode { get; }

        void TriggerTickNow();

        IVirtualARPLayer ARPLayer { get; }

        VirtualTCPLayer TCPLayer { get; } 
        VirtualUDPLayer UDPLayer { get; }
        VirtualICMPv4Layer ICMPLayer { get; }
        VirtualIGMPv4Layer IGMPLayer { get; }


        bool IsConnected { get; }
        ILog Log { get; }


        IVirtualNetworkDevice HostDevice { get; }
    }


}
