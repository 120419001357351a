/*
 * Provides IGMP packet helpers that compute and write the checksum, verify a received checksum,
 * and map an IPv4 multicast group to its Ethernet destination MAC. The checksum getter and setter
 * recognise IGMPv2 packets and IGMPv3 membership query and report packets. For other IGMP packets
 * the getter returns 0 and the setter changes nothing.
 */
using PacketDotNet;
using PacketDotNet.Utils;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Policy;

namespace QuataNex.LPE.Core.Protocols.IGMP
{
    public static class IGMPHelper
    {
        /// <summary>
        /// Calculates packet checksum and corrects checksum bytes
        /// </summary>
        /// <param name="igmpPacket"></param>
        public static short CalculateIGMPChecksum(this IgmpPacket igmpPacket)
        {
            if (igmpPacket == null)
            {
                return 0;
            }

            // The field is zeroed first because the ones' complement sum covers the whole packet,
            // including the checksum field.
            igmpPacket.SetChecksum(0);

            //Checksum packet bytes
            var checksum = (short)ChecksumUtils.OnesComplementSum(igmpPacket.Bytes, 0, igmpPacket.Bytes.Length);

            //Checksum is byte swapped before it is written
            checksum = SwapBytes(checksum);

            igmpPacket.SetChecksum(checksum);

            return checksum;
        }

        /// <summary>
        /// Exchanges the two bytes; for example, 0x1234 becomes 0x3412. Masking with 0xff keeps the
        /// sign extension of negative values out of the result.
        /// </summary>
        public static short SwapBytes(short x)
        {
            return (short)((((x) & 0xff) << 8) | (((x) >> 8) & 0xff));
        }

        private static short GetChecksum(this IgmpPacket igmpPacket)
        {
            if (igmpPacket == null)
            {
                return 0;
            }

            if (igmpPacket is IgmpV2Packet v2Packet)
            {
                return v2Packet.Checksum;
            }
            if (igmpPacket is IgmpV3MembershipQueryPacket v3queryPacket)
            {
                return v3queryPacket.Checksum;
            }
            if (igmpPacket is IgmpV3MembershipReportPacket v3ReportPacket)
            {
                return v3ReportPacket.Checksum;
            }

            return 0;
        }

        private static void SetChecksum(this IgmpPacket igmpPacket, short checksum)
        {
            if (igmpPacket == null)
            {
                return;
            }

            if (igmpPacket is IgmpV2Packet v2Packet)
            {
                v2Packet.Checksum = checksum;
                return;
            }
            if (igmpPacket is IgmpV3MembershipQueryPacket v3queryPacket)
            {
                v3queryPacket.Checksum = checksum;
                return;
            }
            if (igmpPacket is IgmpV3MembershipReportPacket v3ReportPacket)
            {
                v3ReportPacket.Checksum = checksum;
                return;
            }
        }

        public static bool CheckReceivedChecksum(this IgmpPacket igmpPacket)
        {
            if (igmpPacket == null)
            {
                return false;
            }

            // Recalculating overwrites the packet's checksum field, so the received value must be
            // read first.
            var receivedChecksum = igmpPacket.GetChecksum();
            var calculatedChecksum = igmpPacket.CalculateIGMPChecksum();

            // On a mismatch the received value is written back, leaving the packet as it arrived.
            // On a match the field already holds that value.
            if (receivedChecksum != calculatedChecksum)
            {
                //Put original checksum back
                igmpPacket.SetChecksum(receivedChecksum);
                return false;
            }
            return true;
        }

        public static PhysicalAddress DestinationMacForGroupAddress(IPAddress groupAddress)
        {
            var groupAddressBytes = groupAddress.GetAddressBytes();
            return new PhysicalAddress(new byte[]{
            0x01, 0x00, 0x5E,
            (byte)(groupAddressBytes[1] & 0x7F),groupAddressBytes[2],groupAddressBytes[3] });
        }
    }
}
