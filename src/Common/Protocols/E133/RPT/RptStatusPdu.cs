/*
 * An RPT status message with a 2-octet status vector and a UTF-8 status string that fills the rest
 * of the PDU. The vector stored on the PDU is the status code, so StatusCode only casts it back.
 */
using QuataNex.Common.Protocols.E117;
using System.Text;

namespace QuataNex.Common.Protocols.E133.RPT
{
    [StandardDocument(StandardDocuments.E133, "")]
    public class RptStatusPdu
        : RptMessage
    {
        public RptStatusPdu() : this(Constants.RPT_STATUS_VECTORS.UNKNOWN_RPT_UID)
        {
        }

        public RptStatusPdu(Constants.RPT_STATUS_VECTORS status) : base((ushort)status)
        {
        }

        public Constants.RPT_STATUS_VECTORS StatusCode
        {
            get
            {
                return (Constants.RPT_STATUS_VECTORS)Vector;
            }
        }

        public string StatusMessage { get; set; } = "";

        protected override void ReadData(EthernetBinaryReader reader)
        {
            // The string takes all bytes after the header: for example, Length 20 with
            // LengthOffset 100 and DataOffset 105 gives 20 + 100 - 105 = 15.
            long length = Offsets.Length + Offsets.LengthOffset - Offsets.DataOffset.Value;
            // The limit is checked in bytes before reading, so an over-long string throws instead
            // of being cut short.
            if (length > Constants.StatusMessageMaximumStringLength)
            {
                throw new InvalidPacketException("Status string is too long");
            }
            StatusMessage = reader.ReadUtf8String((int)length);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            // Null is written as an empty string, and the UTF-8 byte count sizes the field, so "é"
            // takes 2 bytes.
            writer.WriteUtf8String(StatusMessage ?? "", Encoding.UTF8.GetByteCount(StatusMessage ?? ""));
        }

        protected override uint CalculateDataLength()
        {
            // Uses the same byte count as WriteData so that the length in the header matches the
            // bytes written.
            return base.CalculateDataLength() + (uint)Encoding.UTF8.GetByteCount(StatusMessage ?? "");
        }

        public override string ToString()
        {
            return $"{StatusCode} {StatusMessage}";
        }
    }
}
