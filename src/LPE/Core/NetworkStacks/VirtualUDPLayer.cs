/*
 * Sends received UDP packets to one handler per destination port, and sends outgoing UDP datagrams
 * through the transmit queue. StartListening and StopListening edit the port table, and the
 * stack's RoutePacket calls OnReceivePacket, treating false as unrouted. SendPacket resolves the
 * destination MAC through the ARP layer and picks a source address that fits the stack mode.
 */
using QuataNex.LPE.Core.NetworkStacks.UDP;
using System;
using System.Collections.Generic;
using System.Net;
using PacketDotNet;

namespace QuataNex.LPE.Core.NetworkStacks
{
    public class VirtualUDPLayer : IVirtualNetworkLayer
    {
        private readonly IVirtualNetworkStack networkStack;

        IVirtualNetworkStack IVirtualNetworkLayer.NetworkStack => networkStack;

        /// <summary>
        /// Maps each UDP port to one handler. Locked, as it is shared between callers and the
        /// receive path.
        /// </summary>
        private Dictionary<ushort, Action<ReceivedUdpPacket>> ListeningPorts;

        public VirtualUDPLayer(IVirtualNetworkStack NetworkStack)
        {
            networkStack = NetworkStack;
            ListeningPorts = new Dictionary<ushort, Action<ReceivedUdpPacket>>();
        }

        /// <summary>
        /// One handler can cover several ports in a single call, and a later call replaces the
        /// handler already registered for a port.
        /// </summary>
        public void StartListening(Action<ReceivedUdpPacket> onReceived, params ushort[] ports)
        {
            lock (ListeningPorts)
            {
                foreach (var port in ports)
                {
                    if (ListeningPorts.ContainsKey(port))
                    {
                        ListeningPorts[port] = onReceived;
                    }
                    else
                    {
                        ListeningPorts.Add(port, onReceived);
                    }
                }
            }
        }

        /// <summary>
        /// Ports that are not registered are skipped.
        /// </summary>
        public void StopListening(params ushort[] ports)
        {
            lock (ListeningPorts)
            {
                foreach (var port in ports)
                {
                    if (ListeningPorts.ContainsKey(port))
                    {
                        ListeningPorts.Remove(port);
                    }
                }
            }
        }

        #region Network Processing
        /// <summary>
        /// The lookup runs under the lock, and the handler runs after the lock is released. A
        /// registered port returns true even if its handler is null, while an unknown port returns
        /// false, so the stack buffers the packet for a retry.
        /// </summary>
        public bool OnReceivePacket(ReceivedUdpPacket udpPacket)
        {
            //Check to see if anything is listening.
            Action<ReceivedUdpPacket> update;
            bool found;
            lock (ListeningPorts)
            {
                found = ListeningPorts.TryGetValue(udpPacket.dstPort, out update);
            }
            if (found)
            {
                update?.Invoke(udpPacket);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns silently when the stack is disconnected and throws for a null or empty message.
        /// The ARP lookup is waited on through Result, so the caller blocks until a MAC is known.
        /// </summary>
        internal void SendPacket(byte[] message, ushort localPort, IPEndPoint remoteEndPoint, byte ttl = 64)
        {
            if (!this.networkStack.IsConnected) return;
            if (message == null || message.Length == 0)
            {
                throw new ArgumentException("message can not be null or empty");
            }

            var dstMac = this.networkStack.ARPLayer.GetMac(remoteEndPoint.Address).Result;

            var packet = new TransmitUdpPacket()
            {
                DstMac = dstMac,
                DstIP = remoteEndPoint.Address,
                DstPort = (ushort)remoteEndPoint.Port,
                SrcMac = this.networkStack.MAC,
                SrcPort = localPort,
                TTL = ttl,
                Payload = message
            };
            // The source address is chosen from the destination's address family and is assigned
            // only when the stack mode includes that family.
            if (remoteEndPoint.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                if (this.networkStack.StackMode == DualStackMode.IPv4 || this.networkStack.StackMode == DualStackMode.Both)
                {
                    packet.SrcIP = this.networkStack.IPv4Address;
                }
            }
            else if (remoteEndPoint.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                if (this.networkStack.StackMode == DualStackMode.IPv6 || this.networkStack.StackMode == DualStackMode.Both)
                {
                    packet.SrcIP = this.networkStack.IPv6Address;
                }
            }
            else
            {
                // Any address family other than IPv4 or IPv6 is rejected.
                throw new ArgumentException("remoteEndPoint has a bad address.");
            }

            if (packet.SrcIP != null)
            {
                // The packet is queued only when a source address was assigned above.
                NetworkProcessor.QueueTransmitPacket(packet);
            }
        }
        #endregion


    }
}
