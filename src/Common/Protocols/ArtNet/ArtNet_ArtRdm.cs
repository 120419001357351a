using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// An RDM message for one Port-Address (Net plus Address). The RDM packet is carried without
    /// its 0xCC start code.
    /// </summary>
    public class ArtNet_ArtRdm : ArtNetPacketProtocol
    {
        public byte RdmVersion = 1;
        public byte FifoAvailable;
        public byte FifoMax;
        public byte Net;
        public Constants.ArtRDMCommand Command = Constants.ArtRDMCommand.ArProcess;
        public byte Address;
        public RdmPacket Rdm;

        public ArtNet_ArtRdm() : base(Constants.OpCodes.OpRdm)
        {
        }

        /// <summary>
        /// Wraps an RDM packet for the given 15-bit Port-Address.
        /// </summary>
        public ArtNet_ArtRdm(RdmPacket rdm, ushort universe) : this()
        {
            Rdm = rdm;
            // Net takes bits 14 to 8 and the top bit is dropped. For example, universe 0x1234
            // gives Net 0x12 and Address 0x34.
            Net = (byte)((universe >> 8) & 0x7F);
            Address = (byte)(universe & 0xFF);
        }

        /// <summary>
        /// Recombines the two bytes. For any 15-bit universe this returns the value given to the
        /// constructor.
        /// </summary>
        public ushort Universe => (ushort)((Net << 8) | Address);

        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);
            RdmVersion = r.ReadByte();
            // One spare byte and five reserved bytes, ignored on read and written back as zeros.
            r.ReadByte();
            r.ReadBytes(5);
            FifoAvailable = r.ReadByte();
            FifoMax = r.ReadByte();
            Net = r.ReadByte();
            Command = (Constants.ArtRDMCommand)r.ReadByte();
            Address = r.ReadByte();
            // Everything left in the stream is taken as the RDM packet.
            Rdm = new RdmPacket(new IBuffer(r.ReadToEnd()));
        }

        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);
            w.Write(RdmVersion);
            w.Write((byte)0);
            w.Write(new byte[5]);
            w.Write(FifoAvailable);
            w.Write(FifoMax);
            w.Write(Net);
            w.Write((byte)Command);
            w.Write(Address);
            // Rdm must be set before writing, because the default constructor leaves it null.
            w.Write(Rdm.MakeCopyOfBuffer());
        }
    }
}
