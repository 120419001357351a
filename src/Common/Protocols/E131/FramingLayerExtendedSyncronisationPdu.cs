/*
 * Stands for the E1.31 synchronisation framing layer. Its header and data overrides have empty
 * bodies that do not call AcnPdu, so reading and writing handle no header or data bytes here.
 */
namespace QuataNex.Common.Protocols.E131
{
    using QuataNex.Common.Protocols.E117;

    /// <summary>
    /// A packet used to synchronise between sources and receivers on a given universe.
    /// </summary>
    [StandardDocument(StandardDocuments.E131, "22")]
    public class FramingLayerExtendedSyncronisationPdu : AcnPdu
    {
        /// <summary>
        /// Passes 8 as the vector, which is the value of VECTOR_ROOT_E131_EXTENDED and the same one
        /// the discovery PDU passes.
        /// </summary>
        public FramingLayerExtendedSyncronisationPdu() : base(8)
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
