using System;
using QuataNex.Common.Protocols.E131;
using QuataNex.Common.Protocols.E133.Broker;
using QuataNex.Common.Protocols.E133.EPT;
using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.Common.Protocols.E133.RPT;

namespace QuataNex.Common.Protocols.E117
{
    /// <summary>
    /// An ACN packet: UDP preamble (or TCP identifier and block size), the root layer, then the
    /// protocol PDU that each subclass reads and writes in ReadData / WriteData.
    /// </summary>
    public abstract class AcnPacket
        : BinaryPacket
    {
        public const ushort UdpPreambleSize = 0x0010;
        public const ushort UdpPostambleSize = 0x0000;

        /// <param name="isTcp">True for the TCP preamble (broker, RPT, EPT), false for UDP (sACN, LLRP).</param>
        /// <param name="extendedLength">True for E1.33 (3 octet lengths), false for E1.31.</param>
        protected AcnPacket(RootLayerPduVectors vector, bool isTcp = false, bool extendedLength = false)
        {
            Root = new RootLayerPdu(vector);
            IsTcp = isTcp;
            ExtendedLength = extendedLength;
        }

        public RootLayerPdu Root { get; private set; }

        public bool IsTcp { get; }

        public bool ExtendedLength { get; }

        public abstract AcnPdu PDU { get; }

        protected static PduOffsets ReadFlagLengthVector(EthernetBinaryReader reader, int vectorLength, out PduFlags flags, out uint length, out uint vector)
        {
            return AcnPdu.ReadFlagLengthVector(reader, vectorLength, out flags, out length, out vector);
        }

        public static byte[] WritePacketToArray(AcnPacket packet)
        {
            return EthernetBinaryWriter.ToArray(packet);
        }

        public override void WritePacket(EthernetBinaryWriter w)
        {
            // Root: flags and length (3), vector (4), CID (16), then the child PDU.
            uint rootLength = 3u + 4u + 16u + PDU.CalculatedPduLength;

            if (IsTcp)
            {
                w.Write(AcnPacketIdentifier.Identifier);
                w.WriteOctet(rootLength);
            }
            else
            {
                w.WriteOctet(UdpPreambleSize);
                w.WriteOctet(UdpPostambleSize);
                w.Write(AcnPacketIdentifier.Identifier);
            }

            w.WriteByte((byte)(0xF0 | ((rootLength >> 16) & 0x0F)));
            w.WriteByte((byte)(rootLength >> 8));
            w.WriteByte((byte)rootLength);
            w.WriteOctet((uint)Root.Vector);
            w.Write(Root.SenderCid);

            WriteData(w);
        }

        /// <summary>
        /// Reads a UDP ACN packet (sACN, LLRP, EPT). Returns null rather than throwing for anything
        /// that is not a known, well formed packet, as the pcap receive path does not catch.
        /// </summary>
        public static AcnPacket ReadPacket(EthernetBinaryReader reader)
        {
            try
            {
                ushort preamble = reader.ReadOctet2();
                reader.ReadOctet2();

                if (preamble < UdpPreambleSize || !AcnPacketIdentifier.IsAcnHeader(reader.ReadBytes(12)))
                {
                    return null;
                }

                reader.Position += preamble - UdpPreambleSize;

                return ReadRootLayer(reader);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a TCP ACN packet: identifier, 4 octet PDU block size, then the root layer PDU.
        /// Parse errors are thrown; the caller logs them.
        /// </summary>
        public static AcnPacket ReadTcpPacket(EthernetBinaryReader reader)
        {
            if (!AcnPacketIdentifier.IsAcnHeader(reader.ReadBytes(12)))
            {
                throw new InvalidPacketException("ACN packet identifier is missing");
            }

            reader.ReadOctet4();

            return ReadRootLayer(reader);
        }

        private static AcnPacket ReadRootLayer(EthernetBinaryReader reader)
        {
            AcnPdu.ReadFlagLengthVector(reader, 4, out _, out _, out uint vector);
            Guid cid = reader.ReadGuid();

            AcnPacket packet;
            switch ((RootLayerPduVectors)vector)
            {
                case RootLayerPduVectors.sACN:
                    packet = new sAcnPacket();
                    break;
                case RootLayerPduVectors.LLRP:
                    packet = new LlrpPacket();
                    break;
                case RootLayerPduVectors.EPT:
                    packet = new EptPacket();
                    break;
                case RootLayerPduVectors.BROKER:
                    packet = new BrokerPacket();
                    break;
                case RootLayerPduVectors.RPT:
                    packet = new RptPacket();
                    break;
                default:
                    return null;
            }

            packet.Root.SenderCid = cid;
            packet.ReadData(reader);
            return packet;
        }

        public override string ToString()
        {
            return $"{GetType().Name} {Root} {PDU}";
        }
    }
}
