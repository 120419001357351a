using System;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// Controls RDM discovery on one Port-Address (Net plus Address).
    /// </summary>
    public class ArtNet_ArtTodControl : ArtNetPacketProtocol
    {
        public byte Net;
        public Constants.TODControlCommand Command;
        public byte Address;

        public ArtNet_ArtTodControl() : base(Constants.OpCodes.OpTodControl)
        {
        }

        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);
            // Nine bytes before Net are ignored on read and written as zeros on write.
            r.ReadBytes(9);
            Net = r.ReadByte();
            Command = (Constants.TODControlCommand)r.ReadByte();
            // Address holds the low byte of the Port-Address and Net holds the upper part.
            Address = r.ReadByte();
        }

        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);
            w.Write(new byte[9]);
            w.Write(Net);
            w.Write((byte)Command);
            w.Write(Address);
        }
    }
}
