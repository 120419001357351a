using QuataNex.Common.Ethernet;
using PacketDotNet;
using System.Net;
using System.Net.NetworkInformation;

namespace QuataNex.LPE.Core.Protocols.ARP
{
	/// <summary>
	/// Answers address-resolution requests for the emulated stacks.
	/// </summary>
	public static class ARPProcessor
	{
		/// <summary>
		/// Processes incoming ARP packets. If the packet was directed towards the physical or virtual adapter, a response ARP packet is returned
		/// </summary>
		/// <param name="rxARP">The received ARP packet</param>
		/// <param name="networkStack">The virtual network stack that the received ARP packet was addressed to </param>
		/// <param name="txARP">A response packet or null if no response is required</param>
		public static void Process(ArpPacket rxARP, IVirtualNetworkStack networkStack, out TransmitPacket[] txARP)
		{
			// The out value stays null unless a reply is built.
			txARP = null;
			IPv4Address targetIP = new IPv4Address(rxARP.TargetProtocolAddress);
			// Only a request for this stack's own IP gets an answer. Any other request is ignored.
			if (networkStack.IPv4Address.Equals(targetIP))
			{
				TransmitArpPacket arpReply = BuildReply(rxARP.SenderHardwareAddress, new IPv4Address(rxARP.SenderProtocolAddress), networkStack.MAC, targetIP);
				// BuildReply yields null if any address is missing, and then no packet is
				// returned.
				if (arpReply != null)
				{
					txARP = new TransmitPacket[1] { arpReply };

				}
				return;
			}
			//This should never be false
		}

		[System.Obsolete("Should use the Network Stack override for this function.")]
		public static void Process(ArpPacket rxARP, IVirtualNetworkDevice device, out TransmitPacket[] txARP)
		{

			txARP = null;
			IPv4Address targetIP = new IPv4Address(rxARP.TargetProtocolAddress);
			if (device.HasIPAddress(targetIP))
			{
				TransmitArpPacket arpReply = BuildReply(rxARP.SenderHardwareAddress, rxARP.SenderProtocolAddress, device.GetMAC(targetIP), rxARP.TargetProtocolAddress);
				txARP = new TransmitPacket[1] { arpReply };
				return;
			}
			//This should never be false
		}

		/// <summary>
		/// Sender and target swap roles. The reply comes from targetMac/targetIP and is addressed
		/// to the requester's MAC and IP. If any argument is null, the result is null.
		/// </summary>
		public static TransmitArpPacket BuildReply(PhysicalAddress senderMac, IPAddress senderIP, PhysicalAddress targetMac, IPAddress targetIP)
		{
			if (senderMac == null)
			{
				return null;
			}
			if (targetMac == null)
			{
				return null;
			}
			if (senderIP == null)
			{
				return null;
			}
			if (targetIP == null)
			{
				return null;
			}
			return new TransmitArpPacket
			{
				SrcMac = targetMac,
				DstMac = senderMac,
				ArpOpCode = ArpOperation.Response,
				SenderIPAddress = targetIP,
				SenderMAC = targetMac,
				TargetIPAddress = senderIP,
				TargetMAC = senderMac

			};
		}
	}
}
