using QuataNex.Common.Ethernet;
using QuataNex.LPE.Core.Protocols.ICMP;
using PacketDotNet;
using System;
using System.Net.NetworkInformation;

namespace QuataNex.LPE.Core.NetworkStacks
{
	public class VirtualICMPv4Layer : IVirtualNetworkLayer
	{
		readonly IVirtualNetworkStack networkStack;

		IVirtualNetworkStack IVirtualNetworkLayer.NetworkStack => networkStack;

		public VirtualICMPv4Layer(IVirtualNetworkStack NetworkStack)
		{
			networkStack = NetworkStack;
		}

		public void OnReceivePacket(ReceivedPacket e, IcmpV4Packet icmp)
		{
			var ip = icmp.ParentPacket as IPPacket;
			//Check if the destination is for this VirtualNetworkPort
			var stackIPv4Address = networkStack.IPv4Address;

			// ICMP V4 Can only check teh Packet checksum, it has no checksum
			// for any special headers so there is no reason to verify the ip packet checksum
			if (!ICMPProcessor.CheckRecievedChecksum(icmp))
				return;

			// Directed broadcasts for the stack's subnet are answered as well as packets to its
			// own address.
			bool broadcastAddress = Helper.IsBroadcastAddress(ip.DestinationAddress, networkStack.IPv4SubnetMask);

			if ((stackIPv4Address.Equals(ip.DestinationAddress)) || broadcastAddress)
			{
				var stackMac = networkStack.MAC;
				// Without a MAC or while disconnected the echo request is dropped with no reply.
				if (stackMac != null && networkStack.IsConnected)
				{
					ICMPProcessor.BuildEchoReply(e.EncapsulatedPayload, icmp, stackIPv4Address, stackMac, out var TransmitPackets);

					if (TransmitPackets != null)
					{
						NetworkProcessor.QueueTransmitPacket(TransmitPackets);
					}
				}
			}

		}

	}
}
