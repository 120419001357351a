using log4net;
using QuataNex.Common.Ethernet;
using PacketDotNet;
using System.Net;
using System.Security.Cryptography;

namespace QuataNex.LPE.Core.NetworkStacks.TCP
{
    public class ReceivedTcpPacket : ReceivedPacket, ITcpSegment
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
        /// The offset from the start of rawData to the TCP Header.
        /// </summary>
        public int TCPHeaderOffset;
        /// <summary>
        /// The offset from the start of rawData to the start of the TCP Payload.
        /// </summary>
        public int TCPPayloadOffset;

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
        /// The source IP Address and port for packets for this connection.
        /// </summary>
        public IPEndPoint srcEndPoint => new IPEndPoint(this.srcIPAddress, this.srcPort);
        /// <summary>
        /// The destination IP Address and port for packets for this connection.
        /// </summary>
        public IPEndPoint dstEndPoint => new IPEndPoint(this.dstIPAddress, this.dstPort);
        /// <summary>
        /// The TcpPacket within the ReceivedPacket.  This is provided as a convenience function.
        /// </summary>
        public TcpPacket TcpPacket { get; set; }

        /// <summary>
        /// Gets the length of the payload of the TCP Packet, from the IP total length so Ethernet padding is not counted.
        /// </summary>
        public uint TCPPayloadLength => (uint)(this.IPHeaderOffset + this.ipHeader.TotalLength - this.TCPPayloadOffset);

        #region ITCLSegment

        uint ITcpSegment.SequenceNumber => this.TcpPacket.SequenceNumber;
        uint ITcpSegment.AcknowledgmentNumber => this.TcpPacket.AcknowledgmentNumber;
        bool ITcpSegment.Push => this.TcpPacket.Push;
        bool ITcpSegment.Finished => this.TcpPacket.Finished;
        bool ITcpSegment.Acknowledgment => this.TcpPacket.Acknowledgment;
        uint ITcpSegment.SegmentTextLength => this.TCPPayloadLength;
        #endregion
    }

    public class PCapTcpReceivedPacket : ReceivedTcpPacket
    {
        public SharpPcap.RawCapture rawCapturedPacket;
    }
}
