using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.E120;
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// A node's answer to ArtPoll, one per binding. It carries no protocol version field.
    /// </summary>
    public class ArtNet_ArtPollReply : ArtNetPacket
    {
        public IPv4Address IpAddress;
        public ushort VersionInfo;
        public byte NetSwitch;
        public byte SubSwitch;
        public ushort OEM;
        public byte UbeaVersion;
        public byte Status1;
        public ushort ESTA;
        public string ShortName;
        public string LongName;
        public string NodeReport;
        public ushort NumberOfPorts;
        public PortCollection<Constants.PortTypeFlags> PortTypes = new PortCollection<Constants.PortTypeFlags>();
        public PortCollection<Constants.InputStatusFlags> GoodInput = new PortCollection<Constants.InputStatusFlags>();
        public PortCollection<Constants.OutputStatusFlags> GoodOutput = new PortCollection<Constants.OutputStatusFlags>();
        public PortCollection<byte> SwIn = new PortCollection<byte>();
        public PortCollection<byte> SwOut = new PortCollection<byte>();
        /// <summary>
        /// Sent in the AcnPriority field (formerly SwVideo).
        /// </summary>
        public byte SwVideo;
        public byte SwMacro;
        public byte SwRemote;
        public Constants.SyleCodes Style = Constants.SyleCodes.StyleNode;
        public PhysicalAddress Mac;
        public IPv4Address BindIp;
        public byte BindIndex;
        public byte Status2;
        public PortCollection<Constants.OutputStatusFlagsB> GoodOutputB = new PortCollection<Constants.OutputStatusFlagsB>();
        public byte Status3;
        public RdmUid DefaultResponderUid;
        public ushort User;
        public ushort RefreshRate;

        public ArtNet_ArtPollReply() : base(Constants.OpCodes.OpPollReply)
        {
        }

        /// <summary>
        /// Fields are read in wire order, and this order must stay in step with WritePacket.
        /// </summary>
        internal override void ReadPacket(EthernetBinaryReader r)
        {
            base.ReadPacket(r);
            IpAddress = r.ReadIPv4Address();
            // The value is discarded. The writer always sends ARTNET_PORT here.
            r.ReadUInt16(); // port, little-endian
            VersionInfo = r.ReadOctet2();
            NetSwitch = r.ReadByte();
            SubSwitch = r.ReadByte();
            OEM = r.ReadOctet2();
            UbeaVersion = r.ReadByte();
            Status1 = r.ReadByte();
            // Read with BinaryReader's little-endian ReadUInt16 to match the low-byte-first write.
            ESTA = r.ReadUInt16();
            ShortName = r.ReadUtf8String(Constants.Art_Net_ShortNameLength);
            LongName = r.ReadUtf8String(Constants.Art_Net_LongNameLength);
            NodeReport = r.ReadUtf8String(Constants.Art_Net_NodeReportLength);
            NumberOfPorts = r.ReadOctet2();
            // One byte per port, Port1 first. This matches the enumeration order WritePacket uses.
            for (uint i = 0; i < 4; i++) PortTypes[i] = (Constants.PortTypeFlags)r.ReadByte();
            for (uint i = 0; i < 4; i++) GoodInput[i] = (Constants.InputStatusFlags)r.ReadByte();
            for (uint i = 0; i < 4; i++) GoodOutput[i] = (Constants.OutputStatusFlags)r.ReadByte();
            PortCollectionReader.Read(SwIn, r);
            PortCollectionReader.Read(SwOut, r);
            SwVideo = r.ReadByte();
            SwMacro = r.ReadByte();
            SwRemote = r.ReadByte();
            // Three spare bytes, ignored on read and written back as zeros.
            r.ReadBytes(3);
            Style = (Constants.SyleCodes)r.ReadByte();
            Mac = r.ReadMac();
            // Art-Net 1 and 2 replies end before the bind fields.
            if (r.BaseStream.Length - r.BaseStream.Position < 20)
                return;
            // When the early return is taken, these bind fields keep their prior values: null or
            // zero on a new object.
            BindIp = r.ReadIPv4Address();
            BindIndex = r.ReadByte();
            Status2 = r.ReadByte();
            for (uint i = 0; i < 4; i++) GoodOutputB[i] = (Constants.OutputStatusFlagsB)r.ReadByte();
            Status3 = r.ReadByte();
            DefaultResponderUid = r.ReadUid();
            User = r.ReadOctet2();
            RefreshRate = r.ReadOctet2();
        }

        public override void WritePacket(EthernetBinaryWriter w)
        {
            base.WritePacket(w);
            // A null address is written as zero so every later field stays at its offset.
            w.Write(IpAddress ?? IPv4Address.Zero);
            ((BinaryWriter)w).Write(Constants.ARTNET_PORT);
            w.WriteOctet(VersionInfo);
            w.Write(NetSwitch);
            w.Write(SubSwitch);
            w.WriteOctet(OEM);
            w.Write(UbeaVersion);
            w.Write(Status1);
            // The ESTA code goes low byte first.
            ((BinaryWriter)w).Write(ESTA);
            // Null strings are written as empty so a reply with unset names can still be sent.
            w.WriteUtf8String(ShortName ?? "", Constants.Art_Net_ShortNameLength);
            w.WriteUtf8String(LongName ?? "", Constants.Art_Net_LongNameLength);
            w.WriteUtf8String(NodeReport ?? "", Constants.Art_Net_NodeReportLength);
            w.WriteOctet(NumberOfPorts);
            // Each PortCollection enumerates exactly four items, so each loop writes four bytes.
            foreach (var p in PortTypes) w.Write((byte)p);
            foreach (var p in GoodInput) w.Write((byte)p);
            foreach (var p in GoodOutput) w.Write((byte)p);
            PortCollectionReader.Write(SwIn, w);
            PortCollectionReader.Write(SwOut, w);
            w.Write(SwVideo);
            w.Write(SwMacro);
            w.Write(SwRemote);
            w.Write(new byte[3]);
            w.Write((byte)Style);
            // A missing MAC or UID is written as six zero bytes to keep the offsets of later
            // fields.
            w.Write(Mac?.GetAddressBytes() ?? new byte[6]);
            // Bind fields are always written, even for an object that was read from a short reply.
            w.Write(BindIp ?? IPv4Address.Zero);
            w.Write(BindIndex);
            w.Write(Status2);
            foreach (var p in GoodOutputB) w.Write((byte)p);
            w.Write(Status3);
            w.Write(DefaultResponderUid?.ToByteArray() ?? new byte[6]);
            w.WriteOctet(User);
            w.WriteOctet(RefreshRate);
            // Eleven zero bytes of filler close the reply after RefreshRate.
            w.Write(new byte[11]);
        }
    }
}
