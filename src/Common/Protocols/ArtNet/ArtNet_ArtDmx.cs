using System;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// One DMX512 frame for a 15-bit Port-Address (Net and SubUni).
    /// </summary>
    public class ArtNet_ArtDmx : ArtNetPacketProtocol
    {
        public byte Sequence;
        public byte Physical;
        public byte SubUni;
        public byte Net;
        public byte[] Data = new byte[0];

        public ArtNet_ArtDmx() : base(Constants.OpCodes.OpDmx)
        {
        }

        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);
            Sequence = r.ReadByte();
            Physical = r.ReadByte();
            SubUni = r.ReadByte();
            Net = r.ReadByte();
            // The stream is read in this exact order, so the field order must match WritePacket.
            ushort length = r.ReadOctet2();
            // Oversized lengths are rejected before reading, so a bad header cannot pull in more
            // than the maximum.
            if (length > Constants.Art_Net_MaxDataLength)
                throw new Exception("ArtDmx length is too long");
            Data = r.ReadBytes(length);
            // ReadBytes returns fewer bytes at the end of the stream instead of throwing, so short
            // packets are caught here.
            if (Data.Length != length)
                throw new Exception("ArtDmx is shorter than its length");
        }

        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);
            w.Write(Sequence);
            w.Write(Physical);
            w.Write(SubUni);
            w.Write(Net);
            // The length always comes from Data, so it matches the bytes that follow.
            w.WriteOctet((ushort)Data.Length);
            w.Write(Data);
        }
    }
}
