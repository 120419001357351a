using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.ArtNet.Exceptions;
using static QuataNex.Common.Protocols.ArtNet.Constants;

namespace QuataNex.Common.Protocols.ArtNet
{
    public class ArtNet_ArtIpProg : ArtNetPacketProtocol
    {
        byte Filler1;
        byte Filler2;
        public IPProgCommandFlags Command;
        public byte Filler4;

        public IPv4Address ProgIp { get; set; }
        public IPv4Address ProgSm { get; set; }

        public ushort ProgPort;
        /// <summary>
        /// Spare is 8 bytes long and is always written, so the packet length stays fixed even when
        /// nothing was read into it.
        /// </summary>
        byte[] Spare = new byte[8];

        public ArtNet_ArtIpProg() : base(Constants.OpCodes.OpIpProg)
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

            Filler1 = r.ReadByte();
            Filler2 = r.ReadByte();
            // Any byte value is cast, including bit combinations that IPProgCommandFlags does not
            // name.
            Command = (IPProgCommandFlags)r.ReadByte();
            Filler4 = r.ReadByte();
            // The address and the mask are both read big-endian, as WritePacket writes them.
            ProgIp = r.ReadIPv4Address(false);
            ProgSm = r.ReadIPv4Address(false);
            ProgPort = r.ReadOctet2();
            Spare = r.ReadBytes(8);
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
            w.Write((byte)Command);
            w.Write(Filler4);
            w.Write(ProgIp, false);
            w.Write(ProgSm, false);
            w.WriteOctet(ProgPort);
            w.Write(Spare);
        }
    }
}
