namespace QuataNex.LPE.Core.NetworkStacks.UDP
{
    /// <summary>
    /// A transmit packet for UDP.
    /// </summary>
    public class TransmitUdpPacket : TransmitIPPacket
    {
        /// <summary>
        /// The UDP Source Port
        /// </summary>
        public ushort SrcPort { get; set; }

        /// <summary>
        /// The UDP Destination Port.
        /// </summary>
        public ushort DstPort { get; set; }

        /// <summary>
        /// The payload for the UDP Packet.
        /// </summary>
        public byte[] Payload { get; set; }
    }
}
