/*
 * Reads and writes an RPT packet: a root-layer packet whose single PDU is an RptPdu. The
 * constructors chain, so a vector builds the RptPdu, and a status vector also sets a typed status
 * message under the STATUS vector.
 */
using QuataNex.Common.Protocols.E117;
using System;

namespace QuataNex.Common.Protocols.E133.RPT
{
    [StandardDocument(StandardDocuments.E133, "")]
    public class RptPacket
        : AcnPacket
    {
        public RptPacket() : base(RootLayerPduVectors.RPT, true, true)
        {
        }

        public RptPacket(Constants.RPT_VECTORS vector) : this()
        {
            RptPdu = new RptPdu(vector);
        }

        public RptPacket(Constants.RPT_STATUS_VECTORS status) : this(Constants.RPT_VECTORS.STATUS)
        {
            RptPdu.RptMessage = new RptStatusPdu(status);
        }

        public override AcnPdu PDU
        {
            get
            {
                return RptPdu;
            }
        }

        public RptPdu RptPdu { get; private set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            var offsets = ReadFlagLengthVector(reader, 4, out _, out _, out uint vector);
            // ReadFlagLengthVector only looks ahead at the 4-octet vector; rewinding to the length
            // field lets RptPdu.ReadPdu parse its own header from the start.
            reader.Position = offsets.LengthOffset;

            // Only REQUEST, STATUS and NOTIFICATION build a nested message in RptPdu, so the
            // vector is checked before that object is made.
            if (!Enum.IsDefined(typeof(Constants.RPT_VECTORS), vector))
            {
                throw new InvalidPacketException("RPT vector is not recognised");
            }

            RptPdu = new RptPdu((Constants.RPT_VECTORS)vector);
            RptPdu.ReadPdu(reader);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            RptPdu.WritePdu(writer);
        }
    }
}
