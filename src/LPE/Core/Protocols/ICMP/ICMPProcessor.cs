using PacketDotNet;
using System;
using System.ComponentModel.Design;
using QuataNex.Common.Ethernet;

namespace QuataNex.LPE.Core.Protocols.ICMP
{
	public static class ICMPProcessor
	{
		/// <summary>
		/// Build the transmission packet to send back a ping reply.  Given the recieved packet information.
		/// </summary>
		/// <param name="ep">Room Network Processor Ethernet layer for access to the recipients hardware address.
		/// To be used for the reply, i.e. we send the packet - we want to know 
		/// our hardare address, but we want to know where to send it back to - the SOURCE address.</param>
		/// <param name="icmp">The ICMP data behind the IP layer</param>
		/// <param name="ipAddress">The IP address the packet was sent to.</param>
		/// <param name="mac">The hardware address the packet was sent to.</param>
		/// <param name="txARP"></param>
		public static void BuildEchoReply(EthernetPacket ep, IcmpV4Packet icmp, IPv4Address ipAddress, System.Net.NetworkInformation.PhysicalAddress mac, out TransmitPacket[] txARP)
		{
			// Set first so the out value is defined even if an exception escapes before the reply
			// is built.
			txARP = null;


			// The reply is addressed back to the sender's IP address, which comes from the IP
			// layer wrapping this ICMP packet.
			var icmpSource = (IPPacket)icmp.ParentPacket;

			// The reply is built on a copy of the received bytes, so the identifier, sequence
			// number and echo data are returned unchanged.
			IcmpV4Packet icmpResponse = new IcmpV4Packet(new PacketDotNet.Utils.ByteArraySegment(icmp.Bytes));
			icmpResponse.TypeCode = IcmpV4TypeCode.EchoReply;

			//now re-calculate the ICMP packet checksum
			CalculateICMPChecksum(icmpResponse);

			//queue up the echo reply to transmit
			TransmitPacket tx = new TransmitInternetPacket()
			{
				SrcMac = mac,
				DstMac = ep.SourceHardwareAddress,
				SrcIP = ipAddress,
				DstIP = (icmpSource).SourceAddress,
				Packet= icmpResponse
			};
			// Exactly one packet is produced per echo request.
			txARP = new TransmitPacket[1] { tx };
		}

		/// <summary>
		/// TFS 23-024107:
		/// Intel Gigabit network adapters will drop any ICMP packets without the correct CRC
		/// This means we must be able to calculate and respond to an ICMP checksum correctly.
		/// </summary>
		/// <param name="icmpPacket">The ICMP packet that will have its checksum calculated</param>
		/// <returns>The calculated checksum</returns>
		public static ushort CalculateICMPChecksum(this IcmpV4Packet icmpPacket)
		{
			//ICMP Packet Checksums are calculated with the 16bits used for the checksum start at 0
			icmpPacket.Checksum = 0;

			//calculate the ones complement checksum for the ICMP payload
			int calculatedChecksum = (int)PacketDotNet.Utils.ChecksumUtils.OnesComplementSum(icmpPacket.Bytes, 0, icmpPacket.Bytes.Length);

			//update the checksum in the ICMP Packet.
			icmpPacket.Checksum = (ushort)calculatedChecksum;

			//return the value calculated for convenience
			return (ushort)calculatedChecksum;
		}

		//Return true if the packet has the correct checksum - without restoring the old checksum.
		internal static bool CheckRecievedChecksum(IcmpV4Packet icmp)
		{
			// A null packet counts as a bad checksum rather than an error.
			if(icmp == null) { return false; };

			//Record the recieved checksum
			UInt16 chkRecieved = icmp.Checksum;

			//calculate the sent checksum
			UInt16 chkCalc = CalculateICMPChecksum(icmp);

			// On a mismatch the received checksum is put back, but on a match the field already
			// holds the same value, so either way the packet leaves as it came in.
			if (chkRecieved != chkCalc) {  //if they differ restore the recieved checksum and return false
				icmp.Checksum = chkRecieved;
				return false;
			 }


			//we didn't return false so the icmp packet has a correct checksum.
			return true;
		}
	}
}
