/*
 * Encodes and decodes the diagnostic-text packet: a priority byte surrounded by three filler
 * bytes, a text length, then ASCII text. The length counts a terminating zero byte. Both Length
 * and WritePacket cap the text at 511 bytes, so the sent count never exceeds 512.
 */
using QuataNex.Common.Protocols.ArtNet.Exceptions;
using System;
using System.Linq;
using System.Text;
using static QuataNex.Common.Protocols.ArtNet.Constants;

namespace QuataNex.Common.Protocols.ArtNet
{
    public class ArtNet_ArtDiagnostics : ArtNetPacketProtocol
    {
        byte Filler1;
        public byte Priority;
        byte Filler2;
        byte Filler3;

        public ArtNet_ArtDiagnostics() : base(Constants.OpCodes.OpDiagData)
        {

        }

        public UInt16 Length
        {
            get
            {
                if (DiagnosticMessage == null) return 0;
                // A 600-character message reports 512, which is 511 characters plus the terminator
                // and matches what WritePacket sends.
                if (DiagnosticMessage.Length > 511) return (ushort)512;
                return (ushort)(DiagnosticMessage.Length + 1);
            }
        }
        public string DiagnosticMessage { get; set; }

        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);
            Filler1 = r.ReadByte();
            Priority = r.ReadByte();
            Filler2 = r.ReadByte();
            Filler3 = r.ReadByte();
            UInt16 LengthOfText = r.ReadOctet2();
            // The decoded string keeps any terminating zero byte that the sender counted in the
            // length.
            byte[] Data = r.ReadBytes(LengthOfText);

            DiagnosticMessage = Encoding.ASCII.GetString(Data);
        }

        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);
            var stringData = Encoding.ASCII.GetBytes(DiagnosticMessage);

            // Filler bytes are always sent as zeros, whatever ReadPacket stored in the filler
            // fields.
            w.Write((byte)0);
            w.Write(Priority);
            w.Write((byte)0);
            w.Write((byte)0);

            ushort LengthOfText = (ushort)stringData.Length;

            if (stringData.Length > 511)
            {
                LengthOfText = 511;
                stringData = stringData.Take(511).ToArray();
            }

            w.WriteOctet((ushort)(LengthOfText + 1));
            w.Write(stringData);
            w.Write((byte)0);
        }
    }
}
