using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace QuataNex.Common.Protocols.E117
{
    /// <summary>
    /// An E1.17 PDU: flags and length, a vector of 1, 2 or 4 octets (chosen by the constructor
    /// overload), then header and data. Writing always uses the 3 octet length of E1.33.
    /// </summary>
    public abstract class AcnPdu
        : BinaryPacket
    {
        private static readonly ConcurrentDictionary<Type, uint> fixedLengths = new ConcurrentDictionary<Type, uint>();

        protected AcnPdu(byte vector) : this(vector, 1)
        {
        }

        protected AcnPdu(ushort vector) : this(vector, 2)
        {
        }

        protected AcnPdu(uint vector) : this(vector, 4)
        {
        }

        private AcnPdu(uint vector, int vectorLength)
        {
            Vector = vector;
            VectorLength = vectorLength;
        }

        public uint Vector { get; protected set; }

        public int VectorLength { get; }

        public PduOffsets Offsets { get; private set; } = new PduOffsets();

        /// <summary>
        /// Reads the flags, the 2 or 3 octet length (by the L flag) and a vector of vectorLength
        /// octets. Callers that only peek rewind to LengthOffset.
        /// </summary>
        public static PduOffsets ReadFlagLengthVector(EthernetBinaryReader reader, int vectorLength, out PduFlags flags, out uint length, out uint vector)
        {
            var offsets = new PduOffsets() { LengthOffset = reader.Position };

            byte first = reader.ReadByte();
            flags = (PduFlags)(first & 0xF0);

            if ((flags & PduFlags.Length) == PduFlags.Length)
            {
                length = (uint)((first & 0x0F) << 16 | reader.ReadByte() << 8 | reader.ReadByte());
            }
            else
            {
                length = (uint)((first & 0x0F) << 8 | reader.ReadByte());
            }

            offsets.VectorOffset = reader.Position;

            switch (vectorLength)
            {
                case 1:
                    vector = reader.ReadByte();
                    break;
                case 2:
                    vector = reader.ReadOctet2();
                    break;
                case 4:
                    vector = reader.ReadOctet4();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(vectorLength));
            }

            offsets.Flags = flags;
            offsets.Length = length;
            return offsets;
        }

        public void ReadPdu(EthernetBinaryReader reader)
        {
            Offsets = ReadFlagLengthVector(reader, VectorLength, out _, out uint length, out uint vector);

            if (length < reader.Position - Offsets.LengthOffset || Offsets.LengthOffset + length > reader.BaseStream.Length)
            {
                throw new InvalidPacketException($"{GetType().Name} length {length} does not fit the packet");
            }

            Vector = vector;
            ReadHeader(reader);
            Offsets.DataOffset = reader.Position;
            ReadData(reader);

            // Whatever the PDU did not read is skipped, so the next PDU starts in the right place.
            reader.Position = Offsets.LengthOffset + length;
        }

        public void WritePdu(EthernetBinaryWriter writer)
        {
            uint length = CalculatedPduLength;

            writer.WriteByte((byte)(0xF0 | ((length >> 16) & 0x0F)));
            writer.WriteByte((byte)(length >> 8));
            writer.WriteByte((byte)length);

            switch (VectorLength)
            {
                case 1:
                    writer.WriteByte((byte)Vector);
                    break;
                case 2:
                    writer.WriteOctet((ushort)Vector);
                    break;
                default:
                    writer.WriteOctet(Vector);
                    break;
            }

            WriteHeader(writer);
            WriteData(writer);
        }

        /// <summary>
        /// Flags and length (3), the vector and the data, as written by WritePdu.
        /// </summary>
        public uint CalculatedPduLength
        {
            get
            {
                return 3u + (uint)VectorLength + CalculateDataLength();
            }
        }

        /// <summary>
        /// The sum of the [AcnDataFixedField] sizes of this type; subclasses add variable parts.
        /// </summary>
        protected virtual uint CalculateDataLength()
        {
            return fixedLengths.GetOrAdd(GetType(), t => (uint)t
                .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(p => p.GetCustomAttribute<AcnDataFixedFieldAttribute>(true))
                .Where(a => a != null)
                .Sum(a => a.Length));
        }

        public override string ToString()
        {
            string output = $"{GetType().Name} Vector: 0x{Vector:X}";

            foreach (var p in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var a = p.GetCustomAttribute<AcnDataFixedFieldAttribute>(true);
                if (a != null)
                {
                    output += $" {a.Name}: {p.GetValue(this)}";
                }
            }

            return output;
        }
    }
}
