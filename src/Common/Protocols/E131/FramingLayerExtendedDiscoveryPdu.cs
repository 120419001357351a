/*
 * Stands for the E1.31 universe discovery framing layer, yet every read and write override is
 * empty and does not call AcnPdu. As a result, no header or data bytes are read or written, and
 * the data length is whatever AcnPdu computes.
 */
namespace QuataNex.Common.Protocols.E131
{
    using Common.Protocols.E117;

    /// <summary>
    /// An extended packet to allow discovery of sources and universes.
    /// </summary>
    [StandardDocument(StandardDocuments.E131, "22")]
    public class FramingLayerExtendedDiscoveryPdu
            : AcnPdu
    {

        public FramingLayerExtendedDiscoveryPdu() : base(8)
        {
        }

        protected override void ReadHeader(EthernetBinaryReader reader)
        {
        }

        protected override void ReadData(EthernetBinaryReader reader)
        {
        }

        protected override void WriteHeader(EthernetBinaryWriter writer)
        {
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
        }

        protected override uint CalculateDataLength()
        {
            return base.CalculateDataLength();
        }
    }
}
