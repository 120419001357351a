using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.ArtNet.Exceptions;

namespace QuataNex.Common.Protocols.ArtNet
{
    public class ArtNet_ArtIpProgReply : ArtNetPacketProtocol
    {
        byte Filler1;
        byte Filler2;
        byte Filler3;
        byte Filler4;
        public IPv4Address ProgIp { get; set; }
        public IPv4Address ProgSm { get; set; }
        public ushort ProgPort;
        public byte Status;
        /// <summary>
        /// 7 spare bytes plus the Status byte take up the same 8 bytes as Spare in
        /// ArtNet_ArtIpProg.
        /// </summary>
        byte[] Spare = new byte[7];

        public ArtNet_ArtIpProgReply() : base(Constants.OpCodes.OpIpProgReply)
        {

        }

        /// <summary>
        /// Reads a predefined set of bytes from a received packet
        /// </summary>
        /// <remarks>Opcode is assumed to already be consumed.</remarks>
        /// <param name="r">The data stream to read from</param>
        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);

            // Four filler bytes come before the addresses. Their read values are written back
            // unchanged, and they are zero on a new instance.
            Filler1 = r.ReadByte();
            Filler2 = r.ReadByte();
            Filler3 = r.ReadByte();
            Filler4 = r.ReadByte();
            ProgIp = r.ReadIPv4Address(false);
            ProgSm = r.ReadIPv4Address(false);

            ProgPort = r.ReadOctet2();
            Status = r.ReadByte();
            Spare = r.ReadBytes(7);
        }

        /// <summary>
        /// Writes a predefined set of bytes to a transmitting packet
        /// </summary>
        /// <param name="w">The data stream to write from begginning with PackCode</param>
        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);

            w.Write(Filler1);
            w.Write(Filler2);
            w.Write(Filler3);
            w.Write(Filler4);
            w.Write(ProgIp, false);
            w.Write(ProgSm, false);
            w.WriteOctet(ProgPort);
            w.Write(Status);
            w.Write(Spare);
        }
    }
}
