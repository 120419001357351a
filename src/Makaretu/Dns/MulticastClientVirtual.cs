/*
 * Runs mDNS over virtual network stacks rather than OS sockets. The constructor has each stack's
 * UDP layer listen on the mDNS port and joins the IPv4 group through IGMP. Each received packet is
 * wrapped as a UdpReceiveResult and handed to the base class, reusing any Message the stack
 * already parsed. Sending multicasts the message out of every connected stack.
 */
using log4net;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.NetworkStacks.UDP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Makaretu.Dns
{
    internal class MulticastClientVirtual : MulticastClientBase
    {
        public IEnumerable<IVirtualNetworkStack> Nics { get; }

        public MulticastClientVirtual(bool useIPv4, bool useIpv6, IEnumerable<IVirtualNetworkStack> nics, ILog log) : base(log)
        {
            Nics = nics;

            if (useIPv4)
            {
                foreach (var nic in nics)
                {
                    nic.UDPLayer.StartListening(OnReceivePacket, MulticastPort);
                    nic.IGMPLayer.Join(MulticastAddressIp4);
                }
            }

            if (useIpv6)
            {
                // Requesting IPv6 always throws, and by then any IPv4 listening set up above has
                // already started.
                throw new NotImplementedException("Can't do IPv6 yet!");
            }
        }

        public override Task SendAsync(byte[] message)
        {
            foreach (var nic in Nics)
            {
                // Stacks that are not connected are skipped silently, so the returned task
                // completes even when nothing was sent.
                if (nic.IsConnected)
                    nic.UDPLayer.SendPacket(
                        message,
                        MulticastPort,
                        MdnsEndpointIp4,
                        255);
            }

            return Task.CompletedTask;
        }

        protected IEnumerable<IPAddress> GetNetworkInterfaceLocalAddresses(IVirtualNetworkStack nic)
        {
            // Keeps every IPv4 address but only link-local IPv6 addresses.
            return nic.UnicastAddresses.Where(x => x.AddressFamily != AddressFamily.InterNetworkV6 || x.IsIPv6LinkLocal);
        }

        private void OnReceivePacket(ReceivedUdpPacket udpPacket)
        {
            var result = new UdpReceiveResult(udpPacket.GetUdpPayloadData(), udpPacket.RemoteIPEndpoint);
            var msg = udpPacket.ParsedPayload as Message;
            OnMessageReceived(result, msg);
        }
    }
}
