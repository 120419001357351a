/*
 * Models EPT traffic as nested ACN PDUs. EptPacket holds one EptPdu, which carries a destination
 * CID and one inner message: either an EptDataPdu with opaque bytes or a status PDU reporting an
 * unknown CID or unknown vector. On reading, each container peeks at the inner PDU's flags, length
 * and vector, rewinds the reader to that PDU's length offset, and builds the matching type before
 * letting it parse itself; an unmatched vector throws InvalidPacketException. On writing, each
 * layer writes its own fields and then the inner PDU, and calculated lengths add the inner PDU's
 * length, so EptMessage must be set before writing or measuring.
 */
using System;
using QuataNex.Common.Protocols.E117;

namespace QuataNex.Common.Protocols.E133.EPT
{
    [StandardDocument(StandardDocuments.E133, "116")]
    public class EptDataPdu : AcnPdu
    {
        public EptDataPdu(uint vector) : base(vector) { }
        /// <summary>
        /// Packs the manufacturer code into the upper 16 bits and the protocol ID into the lower
        /// 16; for example 0x1234 and 0x0005 give vector 0x12340005, which ManufacturerId and
        /// ProtocolId below split back apart.
        /// </summary>
        public EptDataPdu(ushort manufacturerCode, ushort protocolId) :
            base(((uint)manufacturerCode << 16) | protocolId) { }

        public ushort ManufacturerId => (ushort)(Vector >> 16);
        public ushort ProtocolId => (ushort)(Vector & 0xFFFF);

        public byte[] OpaqueData { get; set; }

        protected override uint CalculateDataLength()
        {
            // OpaqueData must be set here, and its full byte count forms the whole variable part
            // of the data.
            return base.CalculateDataLength() + (uint)OpaqueData.Length;
        }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            // Takes the end position (length offset plus PDU length) minus the position where data
            // starts, so every remaining byte of this PDU becomes OpaqueData.
            var length = Offsets.Length + Offsets.LengthOffset - Offsets.DataOffset;
            OpaqueData = reader.ReadBytes((int)length);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.Write(OpaqueData);
        }
    }

    public class EptPdu : AcnPdu
    {
        public EptPdu(Constants.EPT_VECTORS vector) : base((uint)vector) { }
        [AcnDataFixedField("Destination CID", 16)]
        public Guid DestinationCid { get; set; }

        public AcnPdu EptMessage { get; set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            DestinationCid = reader.ReadGuid();
            switch ((Constants.EPT_VECTORS)Vector)
            {
                case Constants.EPT_VECTORS.DATA:
                    // The inner header is read only to learn its 4-byte vector; the reader is then
                    // moved back to the inner PDU's length offset so that ReadPdu below parses
                    // that header again itself.
                    var dataOffsets = ReadFlagLengthVector(reader, 4, out var dataFlags, out var dataLength, out var protocolVector);
                    reader.Position = dataOffsets.LengthOffset;
                    EptMessage = new EptDataPdu(protocolVector);
                    break;
                case Constants.EPT_VECTORS.STATUS:
                    // Status PDUs use a 2-byte vector, so the header is peeked with width 2 and
                    // the vector is narrowed to ushort for the enum check.
                    var statusOffsets = ReadFlagLengthVector(reader, 2, out var statusFlags, out var statusLength, out var statusVector);
                    reader.Position = statusOffsets.LengthOffset;
                    // A status vector outside EPT_STATUS_VECTORS leaves EptMessage unset, which
                    // leads to the exception below.
                    if (Enum.IsDefined(typeof(Constants.EPT_STATUS_VECTORS), (ushort)statusVector))
                    {
                        switch ((Constants.EPT_STATUS_VECTORS)((ushort)statusVector))
                        {
                            case Constants.EPT_STATUS_VECTORS.UNKNOWN_CID:
                                EptMessage = new EptStatusUnknownCidPdu();
                                break;
                            case Constants.EPT_STATUS_VECTORS.UNKNOWN_VECTOR:
                                EptMessage = new EptStatusUnknownVectorPdu();
                                break;
                        }
                    }

                    break;
            }

            // EptMessage is null here for any EPT vector other than DATA or STATUS and for
            // unrecognised status vectors.
            if (EptMessage != null)
                EptMessage.ReadPdu(reader);
            else
                throw new InvalidPacketException("EPT vector is not recognised");
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.Write(DestinationCid);
            // The destination CID precedes the inner PDU, matching the order ReadData expects.
            EptMessage.WritePdu(writer);
        }

        protected override uint CalculateDataLength()
        {
            // Requires EptMessage to be set; the inner PDU's full calculated length is counted
            // inside this PDU's data.
            return base.CalculateDataLength() + EptMessage.CalculatedPduLength;
        }
    }

    [StandardDocument(StandardDocuments.E133, "")]
    public class EptPacket : AcnPacket
    {
        public EptPacket() : base(RootLayerPduVectors.EPT, true, true)
        {
        }

        public EptPacket(Constants.EPT_VECTORS vector) : this()
        {
            EptPdu = new EptPdu(vector);
        }
        /// <summary>
        /// Chains through the STATUS constructor, then attaches an empty status PDU of the
        /// requested kind; a status value not listed below leaves EptMessage null.
        /// </summary>
        public EptPacket(Constants.EPT_STATUS_VECTORS status) : this(Constants.EPT_VECTORS.STATUS)
        {
            switch (status)
            {
                case Constants.EPT_STATUS_VECTORS.UNKNOWN_CID:
                    EptPdu.EptMessage = new EptStatusUnknownCidPdu();
                    break;
                case Constants.EPT_STATUS_VECTORS.UNKNOWN_VECTOR:
                    EptPdu.EptMessage = new EptStatusUnknownVectorPdu();
                    break;
            }
        }

        public override AcnPdu PDU
        {
            get
            {
                return EptPdu;
            }
        }
        public EptPdu EptPdu { get; set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            // Peeks the 4-byte EPT vector and rewinds to the length offset so EptPdu.ReadPdu
            // reparses the header; an undefined vector throws instead of producing a packet.
            var flagsOffsets = ReadFlagLengthVector(reader, 4, out var flags, out var length, out var vector);

            reader.Position = flagsOffsets.LengthOffset;
            if (Enum.IsDefined(typeof(Constants.EPT_VECTORS), vector))
            {
                EptPdu = new EptPdu((Constants.EPT_VECTORS)vector);
                EptPdu.ReadPdu(reader);
            }
            else
                throw new InvalidPacketException("Ept vector is not recognised");
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            EptPdu.WritePdu(writer);
        }
    }

    [StandardDocument(StandardDocuments.E133, "116")]
    public abstract class EptStatusPdu : AcnPdu
    {
        /// <summary>
        /// The status vector is narrowed to ushort, the 2-byte width that EptPdu.ReadData uses when
        /// peeking status headers.
        /// </summary>
        public EptStatusPdu(Constants.EPT_STATUS_VECTORS vector) : base((ushort)vector) { }

        private string statusMessage;
        public string StatusMessage
        {
            get => statusMessage;
            set
            {
                // The cap is by character count against StatusMessageMaximumStringLength, and a
                // too-long value throws before the field changes, so a failed set keeps the
                // previous message.
                if (value.Length > Constants.StatusMessageMaximumStringLength)
                    throw new InvalidPacketException("Status message is too long");
                statusMessage = value;
            }
        }

        protected override uint CalculateDataLength()
        {
            // Adds the character count of StatusMessage, the same count WriteData passes as the
            // length to write; StatusMessage must be set before measuring.
            return base.CalculateDataLength() + (uint)this.StatusMessage.Length;
        }
    }
    [StandardDocument(StandardDocuments.E133, "118")]
    public class EptStatusUnknownVectorPdu : EptStatusPdu
    {
        public EptStatusUnknownVectorPdu() : base(Constants.EPT_STATUS_VECTORS.UNKNOWN_VECTOR) { }
        [AcnDataFixedField("Unknown Vector", 4)]
        public uint UnknownVector { get; set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            UnknownVector = reader.ReadOctet4();
            // Bytes left after the 4-byte unknown vector are PDU end minus data start minus 4,
            // checked against the same cap as the StatusMessage setter before any string is read.
            var len = Offsets.Length + Offsets.LengthOffset - Offsets.DataOffset.Value - 4;
            if (len > Constants.StatusMessageMaximumStringLength)
                throw new InvalidPacketException("Status string is too long");
            StatusMessage = reader.ReadNullTerminatedString(len); 
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.WriteOctet(UnknownVector);
            writer.WriteUtf8String(StatusMessage, StatusMessage.Length);
        }
    }
    [StandardDocument(StandardDocuments.E133, "118")]
    public class EptStatusUnknownCidPdu : EptStatusPdu
    {
        public EptStatusUnknownCidPdu() : base(Constants.EPT_STATUS_VECTORS.UNKNOWN_CID) { }
        [AcnDataFixedField("Unknown CID", 16)]
        public Guid UnknownCid { get; set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            this.UnknownCid = reader.ReadGuid();
            // Same as the unknown-vector case, but 16 bytes are taken off for the CID; for example
            // 40 bytes of data leave 24 for the string.
            long len = Offsets.Length + Offsets.LengthOffset - Offsets.DataOffset.Value - 16;
            if (len > Constants.StatusMessageMaximumStringLength)
                throw new InvalidPacketException("Status string is too long");
            StatusMessage = reader.ReadNullTerminatedString(len);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.Write(UnknownCid);
            writer.WriteUtf8String(StatusMessage, StatusMessage.Length);
        }
    }

    public struct EptSubProtocolEntry
    {
        public const int SubProtocolEntryLength = 36;

        public UInt16 ManufacturerCode { get; set; }

        public UInt16 ProtocolId { get; set; }

        /// <summary>
        /// Combines the two codes with the manufacturer code high; setting 0xABCD0001 stores
        /// ManufacturerCode 0xABCD and ProtocolId 0x0001, the same packing EptDataPdu uses for its
        /// vector.
        /// </summary>
        public UInt32 Vector
        {
            get
            {
                return ((uint)ManufacturerCode << 16) | (uint)ProtocolId;
            }
            set
            {
                ProtocolId = (ushort)(value & 0xFFFF);
                ManufacturerCode = (ushort)(value >> 16);
            }
        }

        public string Protocol { get; set; }
    }
}
