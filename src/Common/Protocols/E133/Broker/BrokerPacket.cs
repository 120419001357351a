/*
 * Wraps one broker PDU in an ACN root layer packet under the BROKER vector. Reading picks the PDU
 * subclass from its vector, and writing defers to that PDU.
 */
using QuataNex.Common.Protocols.E117;

namespace QuataNex.Common.Protocols.E133.Broker
{
    [StandardDocument(StandardDocuments.E133, "")]
    public class BrokerPacket
        : AcnPacket
    {
        /// <summary>
        /// Leaves BrokerPdu null until ReadData runs or the vector constructor sets it.
        /// </summary>
        public BrokerPacket() : base(RootLayerPduVectors.BROKER, true, true)
        {
        }

        public BrokerPacket(Constants.BROKER_VECTORS vector) : this()
        {
            BrokerPdu = BrokerPdu.Create(vector);
        }

        public override AcnPdu PDU
        {
            get
            {
                return BrokerPdu;
            }
        }

        public BrokerPdu BrokerPdu { get; private set; }

        /// <summary>
        /// Reads the broker vector as two bytes; an unlisted vector still yields a plain BrokerPdu
        /// from Create.
        /// </summary>
        protected override void ReadData(EthernetBinaryReader reader)
        {
            // The vector is peeked to pick the typed PDU, which then reads itself from the start.
            var offsets = ReadFlagLengthVector(reader, 2, out _, out _, out uint vector);
            reader.Position = offsets.LengthOffset;
            BrokerPdu = BrokerPdu.Create((Constants.BROKER_VECTORS)vector);
            BrokerPdu.ReadPdu(reader);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            BrokerPdu.WritePdu(writer);
        }
    }
}
