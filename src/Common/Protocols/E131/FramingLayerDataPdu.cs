namespace QuataNex.Common.Protocols.E131
{
    using Common.Protocols.E117;
    using System;

    /// <summary>
    /// A standard data packet.
    /// </summary>
    [StandardDocument(StandardDocuments.E131, "19")]
    public class FramingLayerDataPdu
            : AcnPdu
    {
        /// <summary>
        /// Source Name Field Size in octets
        /// </summary>
        public const ushort SOURCE_NAME_LENGTH = 64;

        /// <summary>
        /// The 4-octet framing vector VECTOR_E131_DATA_PACKET.
        /// </summary>
        public FramingLayerDataPdu() : base(Constants.VECTOR_E131_DATA_PACKET)
        {

        }

        /// <summary>
        /// Gets or sets the name of the source of the data.
        /// </summary>
        [AcnDataFixedField("SourceName", SOURCE_NAME_LENGTH)]
        public string SourceName { get; set; }

        /// <summary>
        /// Gets or sets the priority that should be given to the data.
        /// </summary>
        [AcnDataFixedField("Priority", 1)]
        public byte Priority { get; set; }

        /// <summary>
        /// Gets or sets the synchronization address to be used.
        /// </summary>
        [AcnDataFixedField("Synchronisation Address", 2)]
        public ushort SyncAddress { get; set; }

        /// <summary>
        /// Gets or sets the Sequence Number of the data packet.
        /// </summary>
        [AcnDataFixedField("Sequence Number", 1)]
        public byte SequenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the option flags of this data.
        /// </summary>
        [AcnDataFixedField("Options", 1)]
        public byte Options { get; set; }

        /// <summary>
        /// Gets or sets the Universe of this data.
        /// </summary>
        [AcnDataFixedField("Universe", 2)]
        public ushort Universe { get; set; }

        /// <summary>
        /// Gets or sets the DMP layer carrying the slot data. ReadData replaces it.
        /// </summary>
        public DMPLayerPdu DMPLayer { get; set; }

        /// <summary>
        /// Field order must match WriteData exactly: a 64-byte name, priority, a 2-byte sync
        /// address, sequence, options and a 2-byte universe, then the DMP layer.
        /// </summary>
        protected override void ReadData(EthernetBinaryReader reader)
        {
            // The name field is always 64 bytes on the wire. Text after the first NUL is dropped.
            SourceName = reader.ReadUtf8String(SOURCE_NAME_LENGTH);

            Priority = reader.ReadByte();

            SyncAddress = reader.ReadOctet2();

            SequenceNumber = reader.ReadByte();

            Options = reader.ReadByte();

            Universe = reader.ReadOctet2();

            DMPLayer = new DMPLayerPdu();

            DMPLayer.ReadPdu(reader);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.WriteUtf8String(SourceName, SOURCE_NAME_LENGTH);

            writer.WriteByte(Priority);

            writer.WriteOctet(SyncAddress);

            writer.WriteByte(SequenceNumber);

            writer.WriteByte(Options);

            writer.WriteOctet(Universe);

            DMPLayer.WritePdu(writer);
        }

        protected override uint CalculateDataLength()
        {
            return base.CalculateDataLength() + DMPLayer.CalculatedPduLength;
        }

        public override string ToString()
        {
            string output = base.ToString() + Environment.NewLine + "\t";

            output += String.Format("DMP: {0}", DMPLayer);

            return output;
        }
    }
}
