using QuataNex.Common.Protocols.ArtNet.Exceptions;
using System;

namespace QuataNex.Common.Protocols.ArtNet
{
    public class ArtNet_ArtInput : ArtNetPacketProtocol
    {
        byte Filler1;
        public byte BindIndex;
        public UInt16 NumberOfPorts;
        PortCollection<byte> Input;

        public ArtNet_ArtInput() : base(Constants.OpCodes.OpInput)
        {
            Input = new PortCollection<byte>();
        }

        /// <summary>
        /// Reads a predefined set of bytes from a received packet
        /// </summary>
        /// <remarks>Opcode is assumed to already be consumed.</remarks>
        /// <param name="r">The data stream to read from</param>
        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);
            // The field order is filler, bind index, port count, then the port bytes. WritePacket
            // must keep the same order.
            Filler1 = r.ReadByte();
            BindIndex = r.ReadByte();
            NumberOfPorts = r.ReadOctet2();
            PortCollectionReader.Read(Input, r);
        }

        /// <summary>
        /// Writes a predefined set of bytes to a transmitting packet
        /// </summary>
        /// <param name="w">The data stream to write from begginning with PackCode</param>
        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);
            // The filler is always sent as zero, whatever value was read into Filler1.
            w.WriteByte(0);
            w.Write(BindIndex);
            w.WriteOctet(NumberOfPorts);
            PortCollectionReader.Write(Input, w);
        }
    }
}
