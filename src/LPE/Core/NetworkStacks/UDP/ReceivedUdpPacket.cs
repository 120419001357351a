using QuataNex.Common.Ethernet;
using PacketDotNet;
using System.Net;

namespace QuataNex.LPE.Core.NetworkStacks.UDP
{
    public class ReceivedUdpPacket : ReceivedPacket
    {
        /// <summary>
        /// The offset from the start of rawData to the EthernetHeader
        /// </summary>
        public int EthernetHeaderOffset;
        /// <summary>
        /// The offset from the start of rawData to the IP Header.
        /// </summary>
        public int IPHeaderOffset;
        /// <summary>
        /// The offset from the start of rawData to the UDP Header.
        /// </summary>
        public int UDPHeaderOffset;
        /// <summary>
        /// The offset from the start of rawData to the start of the UDP Payload.
        /// </summary>
        public int UDPPayloadOffset;

        /// <summary>
        /// This contains the header information for the IP Packet.
        /// </summary>
        public IPv4Packet ipHeader;
        /// <summary>
        /// The destination IP Address of the packet.
        /// </summary>
        public IPv4Address dstIPAddress;
        /// <summary>
        /// The source IP Address of the packet.
        /// </summary>
        public IPv4Address srcIPAddress;
        /// <summary>
        /// The destination port address of the packet.
        /// </summary>
        public ushort dstPort;
        /// <summary>
        /// The source port address of the packet.
        /// </summary>
        public ushort srcPort;
        /// <summary>
        /// The UdpPacket within the ReceivedPacket.  This is provided as a convenience function.
        /// </summary>
        public UdpPacket UdpPacket;

        public object ParsedPayload;

        public IPEndPoint LocalIPEndpoint => new IPEndPoint(this.dstIPAddress, this.dstPort);
        public IPEndPoint RemoteIPEndpoint => new IPEndPoint(this.srcIPAddress, this.srcPort);

        /// <summary>
        /// Taken from the UDP header, so any Ethernet padding after the UDP data is not counted.
        /// </summary>
        public long UDPPayloadLength()
        {
            return this.UdpPacket.Length - 8;
        }

        /// <summary>
        /// Returns a copy, so changing the result does not change rawData.
        /// </summary>
        public byte[] GetUdpPayloadData()
        {
            var ret = new byte[UDPPayloadLength()];
            System.Buffer.BlockCopy(rawData, this.UDPPayloadOffset, ret, 0, ret.Length);
            return ret;
        }
    }

    public class PCapUdpReceivedPacket : ReceivedUdpPacket
    {
        public SharpPcap.RawCapture rawCapturedPacket;
    }


}
