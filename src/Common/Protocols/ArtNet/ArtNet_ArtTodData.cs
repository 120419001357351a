using QuataNex.Common.Protocols.E120;
using System.Collections.Generic;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// One block of a port's Table of Devices.
    /// </summary>
    public class ArtNet_ArtTodData : ArtNetPacketProtocol
    {
        /// <summary>
        /// The known CommandResponse values, taken from the TOD command codes. The field itself
        /// stays a raw byte.
        /// </summary>
        public enum ArtTodCommandResponse : byte
        {
            TodFull = Constants.TODCommand.TodFull,
            TodNak = Constants.TODCommand.TodNak
        }

        public byte RdmVersion = 1;
        public byte Port;
        public byte BindIndex;
        public byte Net;
        public byte CommandResponse;
        public byte LowAddress;
        public ushort UidTotal;
        public byte BlockCount;
        public List<RdmUid> ToD = new List<RdmUid>();

        public ArtNet_ArtTodData() : base(Constants.OpCodes.OpTodData)
        {
        }

        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);
            RdmVersion = r.ReadByte();
            Port = r.ReadByte();
            // Six spare bytes, ignored on read and written back as zeros.
            r.ReadBytes(6);
            BindIndex = r.ReadByte();
            Net = r.ReadByte();
            CommandResponse = r.ReadByte();
            LowAddress = r.ReadByte();
            UidTotal = r.ReadOctet2();
            BlockCount = r.ReadByte();
            // Only this count byte decides how many UIDs are read. UidTotal and BlockCount do not.
            byte uidCount = r.ReadByte();
            // A fresh list on each read, so UIDs from an earlier packet never carry over.
            ToD = new List<RdmUid>();
            for (int i = 0; i < uidCount; i++)
                ToD.Add(r.ReadUid());
        }

        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);
            w.Write(RdmVersion);
            w.Write(Port);
            w.Write(new byte[6]);
            w.Write(BindIndex);
            w.Write(Net);
            w.Write(CommandResponse);
            w.Write(LowAddress);
            w.WriteOctet(UidTotal);
            w.Write(BlockCount);
            // The count is one byte, so ToD must hold at most 255 UIDs. A list of 256 would write
            // a count of 0.
            w.Write((byte)ToD.Count);
            foreach (RdmUid uid in ToD)
                w.Write(uid);
        }
    }
}
