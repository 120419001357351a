using System;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// Asks nodes for the Table of Devices of the listed Port-Addresses (Net plus low bytes).
    /// </summary>
    public class ArtNet_ArtTodRequest : ArtNetPacketProtocol
    {
        public byte Net;
        public byte Command;
        public byte[] Address = new byte[0];

        public ArtNet_ArtTodRequest() : base(Constants.OpCodes.OpTodRequest)
        {
        }

        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);
            // Two plus seven skipped bytes mirror the nine zero bytes that WritePacket emits.
            r.ReadBytes(2);
            r.ReadBytes(7);
            Net = r.ReadByte();
            Command = r.ReadByte();
            byte adCount = r.ReadByte();
            // Counts above 32 are capped, so at most 32 addresses are read even if the packet
            // carries more.
            if (adCount > 32)
                adCount = 32;
            Address = r.ReadBytes(adCount);
        }

        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);
            w.Write(new byte[9]);
            w.Write(Net);
            w.Write(Command);
            // The count comes straight from Address.Length and is not capped here the way it is on
            // read.
            w.Write((byte)Address.Length);
            w.Write(Address);
        }
    }
}
