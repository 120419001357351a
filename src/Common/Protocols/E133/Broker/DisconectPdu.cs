/*
 * A broker PDU whose only data is a 2-octet disconnect reason, which ReadData and WriteData move
 * as it is. GetDisconectReason casts the raw value to DisconectReasons without a range check, so
 * unlisted codes read as unnamed enum values.
 */
using QuataNex.Common.Protocols.E117;

namespace QuataNex.Common.Protocols.E133.Broker
{
    public class DisconectPdu
        : BrokerPdu
    {
        public DisconectPdu() : base(Constants.BROKER_VECTORS.DISCONNECT)
        {
        }

        [AcnDataFixedField("Disconnect Reason", 2)]
        public ushort DisconectReason { get; set; }

        public Constants.DisconectReasons GetDisconectReason
        {
            get
            {
                return (Constants.DisconectReasons)DisconectReason;
            }
        }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            DisconectReason = reader.ReadOctet2();
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.WriteOctet(DisconectReason);
        }
    }
}
