/*
 * Models the E1.31 DMP layer that carries a universe's slot values. ReadData and WriteData handle
 * the same fields in the same order: one address-type byte, then three 16-bit big-endian fields,
 * then the value bytes. PropertyValueCount both sizes the value read and feeds
 * CalculateDataLength, so the computed PDU length follows the count field rather than the array.
 */
namespace QuataNex.Common.Protocols.E131
{
    using Common.Protocols.E117;
    using System.ComponentModel;

    /// <summary>
    /// A PDU that is allocated to Properties in the Framing Layer of an E1.31 packet.
    /// </summary>
    [StandardDocument(StandardDocuments.E131, "19")]
    public class DMPLayerPdu
        : AcnPdu
    {
        /// <summary>
        /// Fixes the PDU vector to VECTOR_DMP_SET_PROPERTY for every instance.
        /// </summary>
        public DMPLayerPdu() : base(Constants.VECTOR_DMP_SET_PROPERTY)
        {
        }

        [AcnDataFixedField("Address Type & Data Field", 1)]
        public byte AddressType { get; set; }

        /// <summary>
        /// Gets or sets the address of the first entry in the property value array.
        /// </summary>
        [AcnDataFixedField("FirstPropertyAddress", 2)]
        public ushort FirstPropertyAddress { get; set; }

        [AcnDataFixedField("Address Increment", 2)]
        public ushort AddressIncrement { get; set; }

        [AcnDataFixedField("Property Value Count", 2)]
        [Description("Indicates the number of slots in the packet.")]
        public ushort PropertyValueCount { get; set; }

        /// <summary>
        /// Gets or sets the array of property values, meaning the DMX data.
        /// </summary>
        public byte[] PropertyValues { get; set; }

        protected override void ReadData(EthernetBinaryReader reader)
        {
            AddressType = reader.ReadByte();

            FirstPropertyAddress = reader.ReadOctet2();

            AddressIncrement = reader.ReadOctet2();

            PropertyValueCount = reader.ReadOctet2();

            // BinaryReader.ReadBytes returns fewer bytes when the stream ends early, so the array
            // can be shorter than PropertyValueCount.
            PropertyValues = reader.ReadBytes(PropertyValueCount);
        }

        protected override void WriteData(EthernetBinaryWriter writer)
        {
            writer.WriteByte(AddressType);

            writer.WriteOctet(FirstPropertyAddress);

            writer.WriteOctet(AddressIncrement);

            writer.WriteOctet(PropertyValueCount);

            // The whole array is written whatever PropertyValueCount says, so the two must be kept
            // equal for the count field and the computed length to describe the bytes sent.
            writer.WriteArray(PropertyValues);
        }

        protected override uint CalculateDataLength()
        {
            return base.CalculateDataLength() + PropertyValueCount;
        }

        public override string ToString()
        {
            string output = base.ToString();

            output += System.Environment.NewLine;
            output += "\t";

            output += "DMX: ";

            output += System.Environment.NewLine;
            output += "\t";

            // Starts at index 1, so the value at index 0 is not listed; with 512 values, entries 1
            // to 511 are printed.
            for (int i = 1; i < this.PropertyValues.Length; i++)
            {
                output += string.Format("{0:000}: {1:000}  ", i, this.PropertyValues[i]);

                // Breaks the line after indices 10, 20, 30 and so on, giving rows of ten entries.
                if (i % 10 == 0)
                {
                    output += System.Environment.NewLine;
                    output += "\t";
                }
            }


            return output;
        }
    }
}
