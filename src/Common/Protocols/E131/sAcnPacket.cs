/*
 * Builds and parses the sACN root-layer packet, which holds one framing-layer data PDU in Pdu and
 * exposes it through the PDU override. Reading peeks at the framing layer's flags, length and
 * vector, steps back, and lets FramingLayerDataPdu parse from there; writing hands the stream to
 * Pdu.
 */
namespace QuataNex.Common.Protocols.E131
{
    using Common.Protocols.E117;

    [StandardDocument(StandardDocuments.E131, "")]
    public class sAcnPacket
        : AcnPacket
    {
        public sAcnPacket() : base(RootLayerPduVectors.sACN)
        {
        }

        public sAcnPacket(Constants.SACN_ROOT_VECTORS vector) : this ()
        {
            // Only DATA creates a framing PDU; EXTENDED and any other value throw
            // NotImplementedException.
            switch (vector)
            {
                case Constants.SACN_ROOT_VECTORS.DATA:
                    this.Pdu = new FramingLayerDataPdu();
                    break;
                case Constants.SACN_ROOT_VECTORS.EXTENDED:
                default:
                    throw new System.NotImplementedException();
            }
        }

        public override AcnPdu PDU
        {
            get
            {
                return this.Pdu;
            }
        }

        public FramingLayerDataPdu Pdu { get; private set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            PduFlags pduFlags;

            uint length, vectorValue;

            var offsets = AcnPdu.ReadFlagLengthVector(reader, 4, out pduFlags, out length, out vectorValue);

            // Steps back to the LengthOffset recorded by the peek, so the chosen PDU parses from
            // that point rather than after the vector.
            reader.Position = offsets.LengthOffset;

            if (vectorValue == Constants.VECTOR_E131_DATA_PACKET)
            {
                Pdu = new FramingLayerDataPdu();
                Pdu.ReadPdu(reader);
            }
            else
            {
                throw new InvalidPacketException("sACN Vector is not recognised");
            }
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            // Pdu stays null after the parameterless constructor until ReadData or the vector
            // constructor sets it.
            Pdu.WritePdu(writer);
        }
    }  
}
