/*
 * Counts every received UDP packet, then parses the ones sent to the Art-Net port and tallies them
 * per opcode. The counters are traffic statistics that ResetCounters clears.
 */
using QuataNex.Common.Protocols.ArtNet;
using QuataNex.LPE.Core.NetworkStacks.UDP;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	public static class ArtNetListener
	{
		/// <summary>
		/// Indexed by the opcode cast to ushort, so the 65536 slots cover every possible opcode
		/// value.
		/// </summary>
		public static int[] PacketCounter = new int[ushort.MaxValue + 1];
		public static int TotalReceivedPackets = 0;
		public static int InvalidReceivedPackets = 0;

		public static void ResetCounters()
		{
			PacketCounter = new int[ushort.MaxValue + 1];
			TotalReceivedPackets = 0;
			InvalidReceivedPackets = 0;
		}

		public static bool ParsePacket(
			ReceivedUdpPacket e,
			out Constants.OpCodes opCode,
			out ArtNetPacket Art_Net_Structure
		)
		{
			opCode = Constants.OpCodes.INVALID;
			Art_Net_Structure = null;

			TotalReceivedPackets++;

			if (e.dstPort != Constants.ARTNET_PORT)
				return false;

			var data = e.GetUdpPayloadData();

			Art_Net_Structure = PayloadFactory.ArtNet_Parser(data, out opCode);
			PacketCounter[(ushort)opCode]++;

			if (Art_Net_Structure == null)
			{
				InvalidReceivedPackets++;
				return false;
			}

			return true;
		}
	}
}
