/*
 * Runs a virtual IPv4 host identified by a MAC. It owns ARP, ICMP, IGMP, UDP and TCP layers,
 * builds them in the constructor, and then requests ticks. Received frames enter through
 * OnPacketRx, which drops them when offline, when they are self-sent, or when they target
 * unsubscribed multicast groups. RoutePacket then hands each frame to the matching layer, and
 * frames it cannot route wait in rxBuffer, where they are retried one per tick. SetStaticIPAddress
 * and Connect bring the stack out of Offline through startStack, while Disconnect and StopTask
 * return it to Offline, where Tick does nothing and incoming packets are ignored.
 */
using log4net;
using QuataNex.Common;
using QuataNex.Common.Ethernet;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Ticks;
using QuataNex.LPE.Core.NetworkStacks.TCP;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using PacketDotNet;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace QuataNex.LPE.Core.NetworkStacks
{
    public partial class VirtualIPv4NetworkStack : IVirtualNetworkStack, INetworkConnection
    {
        #region Class Variables

        /// <summary>
        /// This is the name the stack requests ticks under, and TriggerTickNow uses the same name
        /// to ask for an immediate tick.
        /// </summary>
        private const string RunnerName = "Virtual Network Stacks";
        public VirtualUDPLayer UDPLayer;
        public VirtualICMPv4Layer ICMPLayer;
        public VirtualIGMPv4Layer IGMPLayer;
        public VirtualARPLayer ARPLayer;
        public VirtualTCPLayer TCPLayer;
        /// <summary>
        /// Holds packets that RoutePacket could not deliver on arrival. startStack replaces the
        /// queue, which discards anything still waiting.
        /// </summary>
        private ConcurrentQueue<ReceivedPacket> rxBuffer = new ConcurrentQueue<ReceivedPacket>();

        #endregion

        #region Constructor

        public VirtualIPv4NetworkStack(IVirtualNetworkDevice host, System.Net.NetworkInformation.PhysicalAddress MAC, log4net.ILog log = null)
        {
            this.HostDevice = host;
            this.Log = (log ?? log4net.LogManager.GetLogger("Networking", "Network Stack"));
            this.MAC = MAC;
            var bytes = MAC.GetAddressBytes();
            // Packs the six MAC bytes into the top 48 bits of MACValue. For 01-02-03-04-05-06, hi
            // is 0x01020304 and lo is 0x05060000, giving 0x0102030405060000.
            var hi = bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3];
            var lo = bytes[4] << 24 | bytes[5] << 16;
            this.MACValue = (uint)lo | (ulong)(uint)hi << 32;
            // Every layer is created before the stack registers itself and requests ticks, so Tick
            // finds all layer fields assigned.
            this.ARPLayer = new VirtualARPLayer(this);
            this.ICMPLayer = new VirtualICMPv4Layer(this);
            this.IGMPLayer = new VirtualIGMPv4Layer(this);
            this.UDPLayer = new VirtualUDPLayer(this);
            this.TCPLayer = new VirtualTCPLayer(this);
            NodeManager.RegisterNetworkStack(this);
            QuataNex.Common.Ticks.TickManager.RequestTicks(RunnerName, this);
        }

        #endregion

        #region Properties

        #region Network Properties

        /// <summary>
        /// startStack sets this to IPv4 and stopStack sets it back to Offline, and Tick and
        /// OnPacketRx both check it.
        /// </summary>
        public DualStackMode StackMode { get; private set; } = DualStackMode.Offline;

        public System.Net.NetworkInformation.PhysicalAddress MAC { get; private set; }
        public ulong MACValue { get; private set; }

        /// <summary>
        /// These stay null until SetStaticIPAddress assigns them.
        /// </summary>
        public IPv4Address IPv4Address { get; private set; }
        public IPv4Address IPv4SubnetMask { get; private set; }
        public IPv4Address IPv4Gateway { get; private set; }

        /// <summary>
        /// Builds a new one-item list from the current address on each call.
        /// </summary>
        public IReadOnlyCollection<IPAddress> UnicastAddresses => new List<IPAddress>() { (IPAddress)this.IPv4Address };

        #endregion

        #region DHCP

        public DHCPMode DHCPMode => DHCPMode.STATUS_INACTIVE;
        public bool SupportsDHCP => false;
        public bool SupportsZeroConf => false;
        public bool IsZeroConfEnabled => false;

        #endregion

        #endregion

        #region Methods

        #region IP Addresses

        /// <summary>
        /// Converts each IPAddress argument into an IPv4Address and defaults a null gateway to
        /// IPv4Address(0). A running stack is stopped before the addresses change and restarted
        /// afterwards, which also clears the receive buffer and resets IGMP. The returned task has
        /// already completed.
        /// </summary>
        public System.Threading.Tasks.Task SetStaticIPAddress(IPAddress Address, IPAddress SubNetMark, IPAddress GatewayAddress = null)
        {
            if (Address == null)
            {
                throw new ArgumentNullException("Address can not be null.");
            }

            if (SubNetMark == null)
            {
                throw new ArgumentNullException("SubNetMask can not be null.");
            }

            if (GatewayAddress == null)
            {
                GatewayAddress = new IPv4Address(0);
            }
            else
            {
                GatewayAddress = new IPv4Address(GatewayAddress);
            }

            if (this.SupportsDHCP)
            {
                this.DisableDHCP();
            }

            // Going Offline first makes OnPacketRx and Tick ignore traffic while the three
            // addresses are replaced.
            if (this.StackMode != DualStackMode.Offline)
            {
                this.stopStack();
            }

            this.IPv4Address = new IPv4Address(Address);
            this.IPv4SubnetMask = new IPv4Address(SubNetMark);
            this.IPv4Gateway = (IPv4Address)GatewayAddress;

            this.startStack();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Works like the IPAddress overload but stores the given objects as they are, and only the
        /// gateway gets a default.
        /// </summary>
        public System.Threading.Tasks.Task SetStaticIPAddress(IPv4Address Address, IPv4Address SubNetMark, IPv4Address GatewayAddress = null)
        {
            if (Address == null)
            {
                throw new ArgumentNullException("Address can not be null.");
            }

            if (SubNetMark == null)
            {
                throw new ArgumentNullException("SubNetMask can not be null.");
            }

            if (GatewayAddress == null)
            {
                GatewayAddress = new IPv4Address(0);
            }

            if (this.SupportsDHCP)
            {
                this.DisableDHCP();
            }

            if (this.StackMode != DualStackMode.Offline)
            {
                this.stopStack();
            }

            this.IPv4Address = Address;
            this.IPv4SubnetMask = SubNetMark;
            this.IPv4Gateway = GatewayAddress;

            this.startStack();
            return Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// The multicast calls delegate to the IGMP layer, and OnPacketRx uses
        /// GetMulticastSubscriptions to filter incoming multicast.
        /// </summary>
        public bool IsSubscribedToMulticastAddress(IPAddress groupAddress)
        {
            return IGMPLayer.IsSubscribedToGroupAddress(groupAddress);
        }

        public IReadOnlyCollection<IPAddress> GetMulticastSubscriptions()
        {
            return IGMPLayer.GetMulticastSubscriptions();
        }

        public void SubscribeToMulticastAddress(IPAddress groupAddress)
        {
            IGMPLayer.Join(groupAddress);
        }

        public void UnsubscribeToMulticastAddress(IPAddress groupAddress)
        {
            IGMPLayer.Leave(groupAddress);
        }

        #region IPv6 Methods

        /// <summary>
        /// IPv6 is not configured here, so these return the unspecified address and a prefix length
        /// of 0.
        /// </summary>
        public IPv6Address IPv6Address => new IPv6Address(IPAddress.IPv6Any);

        public int IPv6PrefixLength => 0;

        #endregion

        #endregion

        #region Tick Handling


        #region ITick

        /// <summary>
        /// On each tick the ARP, TCP and IGMP layers tick in that order, and then at most one
        /// buffered packet is routed. A packet that still cannot be routed is dropped, not queued
        /// again.
        /// </summary>
        void ITick.Tick(long tick)
        {
            switch (this.StackMode)
            {
                case DualStackMode.IPv4:
                case DualStackMode.IPv6:
                case DualStackMode.Both:
                    this.ARPLayer.Tick(tick);
                    this.TCPLayer.Tick(tick);
                    this.IGMPLayer.Tick(tick);

                    if (rxBuffer.TryDequeue(out ReceivedPacket packet))
                    {
                        this.RoutePacket(packet);
                    }
                    break;
            }
        }
        #endregion

        #region IManagedTick

        string IManagedTick.ProcessName => $"Network Stack - {this.MAC?.ToString()}";

        bool IManagedTick.HasStopped => this.StackMode == DualStackMode.Offline;

        /// <summary>
        /// Stopping only sets the mode to Offline and reports success at once.
        /// </summary>
        bool IManagedTick.StopTask()
        {
            this.stopStack();
            return true;
        }

        /// <summary>
        /// OnPacketRx and the TCP layer call this so that queued packets are handled without
        /// waiting for the next scheduled tick.
        /// </summary>
        public void TriggerTickNow()
        {
            QuataNex.Common.Ticks.TickManager.TickNow(RunnerName);
        }

        #endregion

        private async void stopStack()
        {
            this.StackMode = DualStackMode.Offline;

        }

        /// <summary>
        /// Switches to IPv4 mode, replaces the receive buffer, and tells the IGMP layer that the
        /// network was reset.
        /// </summary>
        private async void startStack()
        {
            this.StackMode = DualStackMode.IPv4;
            this.rxBuffer = new ConcurrentQueue<ReceivedPacket>();
            this.IGMPLayer.OnNetworkReset();
        }

        #endregion

        public ILog Log { get; private set; }

        #region PacketProcessing

        public void OnPacketRx(ReceivedPacket e)
        {
            // A packet is accepted only when Connect has set IsConnected and the mode is not
            // Offline.
            if (!IsConnected || this.StackMode == DualStackMode.Offline)
            {
                return;
            }

            // Ignores frames whose source MAC is this stack's own MAC.
            if (e.srcMacAddress.Equals(this.MAC))
            {
                return;
            }

            // A multicast frame passes only if its IP destination is a subscribed group. Multicast
            // without an IP payload is dropped with a warning.
            if (e.IsMulticast)
            {
                if (((Packet)e.EncapsulatedPayload).PayloadPacket is IPPacket ipPacket)
                {
                    if (!GetMulticastSubscriptions().Contains(ipPacket.DestinationAddress))
                    {
                        return;
                    }
                }
                else
                {
                    Log.Warn($"This is a very strange multicast packet that doesn't have an IP frame - throw it away.");
                    return;
                }
            }

            //Router the packet.

            if (!RoutePacket(e))
            {
                //Queue it for processing.
                rxBuffer.Enqueue(e);
                // Wakes the tick loop so the queued packet is retried soon.
                this.TriggerTickNow();
            }
        }

        /// <summary>
        /// Returns true when a layer accepted the packet. For UDP that depends on a listener on the
        /// destination port, while TCP is always accepted because the TCP layer queues it. ICMP and
        /// IGMP are accepted only when the IP payload parses as that type, and ARP is matched by
        /// payload type.
        /// </summary>
        private bool RoutePacket(ReceivedPacket e)
        {
            if (e is ReceivedUdpPacket udpPacket)
            {
                return this.UDPLayer.OnReceivePacket(udpPacket);
            }

            if (e is ReceivedTcpPacket tcpPacket)
            {
                this.TCPLayer.OnReceivePacket(tcpPacket);
                return true;
            }

            if (((Packet)e.EncapsulatedPayload).PayloadPacket is IPPacket ipPacket)
            {
                if (ipPacket.Protocol == ProtocolType.Icmp)
                {
                    var icmpPacket = ((Packet)ipPacket).PayloadPacket as IcmpV4Packet;
                    if (icmpPacket != null)
                    {
                        ICMPLayer.OnReceivePacket(e, icmpPacket);
                        return true;
                    }
                }

                if (ipPacket.Protocol == ProtocolType.Igmp)
                {
                    var igmpPacket = ((Packet)ipPacket).PayloadPacket as IgmpPacket;
                    if (igmpPacket != null)
                    {
                        IGMPLayer.OnReceivePacket(e, igmpPacket);
                        return true;
                    }
                }
            }

            if (((Packet)e.EncapsulatedPayload).PayloadPacket is ArpPacket arpPacket)
            {
                ARPLayer.OnReceivePacket(e, arpPacket);
                return true;
            }
            return false;
        }

        #endregion

        #region Network Layers

        /// <summary>
        /// These explicit interface members expose the same layer instances as the public fields.
        /// </summary>
        VirtualUDPLayer IVirtualNetworkStack.UDPLayer => UDPLayer;
        VirtualICMPv4Layer IVirtualNetworkStack.ICMPLayer => ICMPLayer;
        VirtualIGMPv4Layer IVirtualNetworkStack.IGMPLayer => IGMPLayer;
        IVirtualARPLayer IVirtualNetworkStack.ARPLayer => ARPLayer;
        VirtualTCPLayer IVirtualNetworkStack.TCPLayer => TCPLayer;

        #endregion

        #region INetwork Interface

        #region INetworkConnection

        public int TransmitPacketDelay { get; set; }

        public bool IsConnected { get; set; }

        public IVirtualNetworkDevice HostDevice { get; private set; }

        //This is to start the stack.
        void IConnectable.Connect()
        {
            // IsConnected is set before startStack, so once the mode leaves Offline, OnPacketRx
            // accepts packets.
            IsConnected = true;
            this.startStack();
        }

        //This is to stop the stack.
        void IConnectable.Disconnect()
        {
            // Clears both conditions that OnPacketRx checks.
            IsConnected = false;
            this.stopStack();
        }

        public override string ToString()
        {
            return $"Virtual Network Connection {this.MAC}";
        }

        #endregion

        #endregion
    }
}
