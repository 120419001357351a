using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.ArtNet;
using System.Net.NetworkInformation;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	public static class ArtNetExtensions
	{
		/// <summary>
		/// The Art-Net default address in the 2.x.x.x network: the second byte is the low byte of
		/// MAC byte 3 plus both OEM bytes, the last two bytes are MAC bytes 4 and 5.
		/// </summary>
		public static IPv4Address GetDefaultArtNetIPAddress(this PhysicalAddress mac, ushort oem)
		{
			byte[] bytes = mac.GetAddressBytes();
			byte b = (byte)(bytes[3] + (oem >> 8) + (oem & 0xFF));
			return new IPv4Address((byte)Constants.NETID0, b, bytes[4], bytes[5]);
		}

		public static IPv4Address GetDefaultArtNetIPAddress(this VirtualArtNetNode node)
		{
			return node.GetMAC(0).GetDefaultArtNetIPAddress(node.OEMCode);
		}
	}
}
