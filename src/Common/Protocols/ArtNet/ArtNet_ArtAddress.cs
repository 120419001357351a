using QuataNex.Common.Protocols.ArtNet.Exceptions;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// Used to Program Node & Controller Port Switches, Short & Long Names
    /// </summary>
    public class ArtNet_ArtAddress : ArtNetPacketProtocol
    {
        /// <summary>
        /// 0x7f in a switch field means "leave unchanged".
        /// </summary>
        public const byte ArtAddress_NoChange = 0x7f;
        public byte NetSwitch;
        public byte BindIndex;
        public string ShortName;
        public string LongName;
        public PortCollection<byte> SwIn;
        public PortCollection<byte> SwOut;
        public byte SubSwitch;
        /// <summary>
        /// OBSOLETE in Art-Net V4.0
        /// </summary>
        public byte SwVideo;
        public byte Command;

        public ArtNet_ArtAddress() : base(Constants.OpCodes.OpAddress)
        {
            // Starting every switch at ArtAddress_NoChange means a new packet changes only the
            // switches the caller sets explicitly.
            NetSwitch = ArtAddress_NoChange;
            SubSwitch = ArtAddress_NoChange;

            SwIn = new PortCollection<byte>();
            PortCollectionReader.SetAll(SwIn, ArtAddress_NoChange);

            SwOut = new PortCollection<byte>();
            PortCollectionReader.SetAll(SwOut, ArtAddress_NoChange);

            ShortName = string.Empty;
            LongName = string.Empty;
        }

        /// <summary>
        /// AcnPriority and SwVideo are the same byte, so setting one overwrites the other.
        /// </summary>
        public byte AcnPriority
        {
            get { return SwVideo; }
            set { SwVideo = value; }
        }

        /// <summary>
        /// Reads a predefined set of bytes from a received packet
        /// </summary>
        /// <remarks>Opcode is assumed to already be consumed.</remarks>
        /// <param name="r">The data stream to read from</param>
        internal override void ReadPacket(EthernetBinaryReader r)
        {
            // The field order and widths here must match WritePacket byte for byte.
            base.ReadPacket(r);
            NetSwitch = r.ReadByte();
            BindIndex = r.ReadByte();
            ShortName = r.ReadUtf8String(Constants.Art_Net_ShortNameLength);
            LongName = r.ReadUtf8String(Constants.Art_Net_LongNameLength);

            PortCollectionReader.Read(SwIn, r);
            PortCollectionReader.Read(SwOut, r);

            SubSwitch = r.ReadByte();
            SwVideo = r.ReadByte();
            Command = r.ReadByte();
        }

        /// <summary>
        /// Writes a predefined set of bytes to a transmitting packet
        /// </summary>
        /// <param name="w">The data stream to write from begginning with PackCode</param>
        public override void WritePacket(EthernetBinaryWriter w)
        {
            // Writes the same layout that ReadPacket consumes: NetSwitch, BindIndex, the names,
            // the port switches, SubSwitch, SwVideo, then Command.
            base.WritePacket(w);

            w.Write(NetSwitch);
            w.Write(BindIndex);
            w.WriteUtf8String(ShortName, Constants.Art_Net_ShortNameLength);
            w.WriteUtf8String(LongName, Constants.Art_Net_LongNameLength);

            PortCollectionReader.Write(SwIn, w);
            PortCollectionReader.Write(SwOut, w);

            w.Write(SubSwitch);
            w.Write(SwVideo);
            w.Write(Command);
        }
    }
}
