/*
 * Reads and writes the RPT layer: source and destination UIDs and endpoints, a sequence number and
 * a reserved byte, followed by one nested RptMessage. The constructor picks the message class from
 * the vector. ReadData reads the fixed fields and then lets the message read itself, and WriteData
 * writes in the same order.
 */
using QuataNex.Common.Protocols.E117;
using QuataNex.Common.Protocols.E120;
using System;

namespace QuataNex.Common.Protocols.E133.RPT
{
    [StandardDocument(StandardDocuments.E133, "")]
    public class RptPdu
        : AcnPdu
    {
        public RptPdu(Constants.RPT_VECTORS vector) : base((uint)vector)
        {
            // Any other vector leaves RptMessage null until a caller sets it, and ReadData,
            // WriteData and CalculateDataLength all use it.
            switch (vector)
            {
                case Constants.RPT_VECTORS.REQUEST:
                    RptMessage = new RptRequestPdu();
                    break;
                case Constants.RPT_VECTORS.STATUS:
                    RptMessage = new RptStatusPdu();
                    break;
                case Constants.RPT_VECTORS.NOTIFICATION:
                    RptMessage = new RptNotificationPdu();
                    break;
            }
        }

        [AcnDataFixedField("Source UID", 6)]
        public RdmUid SourceRptUid { get; set; }

        [AcnDataFixedField("Source Endpoint", 2)]
        public ushort SourceEndPoint { get; set; }

        [AcnDataFixedField("Destination UID", 6)]
        public RdmUid DestinationRptUid { get; set; }

        [AcnDataFixedField("Destination Endpoint", 2)]
        public ushort DestinationEndPoint { get; set; }

        [AcnDataFixedField("Sequence Number", 4)]
        public uint SequenceNumber { get; set; }

        [AcnDataFixedField("Reserved", 1)]
        public byte Reserved { get; set; }

        public RptMessage RptMessage { get; set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            SourceRptUid = reader.ReadUid();
            SourceEndPoint = reader.ReadOctet2();
            DestinationRptUid = reader.ReadUid();
            DestinationEndPoint = reader.ReadOctet2();
            SequenceNumber = reader.ReadOctet4();
            Reserved = reader.ReadByte();

            if (RptMessage is RptStatusPdu)
            {
                // The status vector is 2 octets; it is peeked to build the typed status PDU.
                var offsets = ReadFlagLengthVector(reader, 2, out _, out _, out uint status);
                reader.Position = offsets.LengthOffset;
                // Replaces the default status PDU so its vector holds the status just read; the
                // value is cast without checking that it is defined.
                RptMessage = new RptStatusPdu((Constants.RPT_STATUS_VECTORS)status);
            }

            // The reader stands at the nested PDU's length field, so the message parses its own
            // header and data.
            RptMessage.ReadPdu(reader);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.Write(SourceRptUid);
            writer.WriteOctet(SourceEndPoint);
            writer.Write(DestinationRptUid);
            writer.WriteOctet(DestinationEndPoint);
            writer.WriteOctet(SequenceNumber);
            writer.WriteByte(Reserved);
            RptMessage.WritePdu(writer);
        }

        protected override uint CalculateDataLength()
        {
            // The fixed fields above total 21 octets (6+2+6+2+4+1); the nested message's
            // CalculatedPduLength is added on top of the base length.
            return base.CalculateDataLength() + RptMessage.CalculatedPduLength;
        }

        public override string ToString()
        {
            // Puts the nested message on its own tab-indented line below this PDU's text.
            return base.ToString() + Environment.NewLine + "\t" + RptMessage;
        }
    }
}
