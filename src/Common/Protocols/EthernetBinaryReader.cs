/*
 * Reads big-endian network data on top of BinaryReader, which reads integers little-endian, so
 * each multi-byte integer is passed through Helper.ReverseBytes. GUIDs, fixed-width UTF-8 strings,
 * RDM UIDs, and MAC and IPv4 addresses are assembled from these reads. Position, RemainingBytes
 * and Rewind act directly on the underlying stream, so parsers can peek ahead and step back. The
 * TryRead overloads guard a read with a length check and fall back to a default value.
 */
using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.E120;
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;

namespace QuataNex.Common.Protocols
{
    /// <summary>
    /// A class to read Ethernet Big-Endian Binary values.
    /// </summary>
    public class EthernetBinaryReader
            : BinaryReader
    {
        public EthernetBinaryReader(Stream input) : base(input)
        {

        }

        public EthernetBinaryReader(byte[] input) : this(new MemoryStream(input))
        {

        }

        public ushort ReadOctet2()
        {
            // For example, bytes 0x12 0x34 give 0x3412 from ReadUInt16, and reversing yields
            // 0x1234.
            return Helper.ReverseBytes(ReadUInt16());
        }

        public uint ReadOctet4()
        {
            return Helper.ReverseBytes(ReadUInt32());
        }

        public ulong ReadOctet8()
        {
            return Helper.ReverseBytes(ReadUInt64());
        }

        public string ReadUtf8String(int size)
        {
            byte[] bytes = ReadBytes(size);

            // The full field of size bytes is consumed even when the text is shorter, and
            // everything from the first NUL onward is dropped by TrimNull.
            return TrimNull(Encoding.UTF8.GetString(bytes, 0, bytes.Length));
        }

        public Guid ReadGuid()
        {
            // The first three GUID fields are read big-endian, and the last eight bytes are taken
            // in stream order.
            uint a = ReadOctet4();
            ushort b = ReadOctet2();
            ushort c = ReadOctet2();

            byte d = ReadByte();
            byte d1 = ReadByte();
            byte d2 = ReadByte();
            byte d3 = ReadByte();
            byte d4 = ReadByte();
            byte d5 = ReadByte();
            byte d6 = ReadByte();
            byte d7 = ReadByte();

            return new Guid(a, b, c, d, d1, d2, d3, d4, d5, d6, d7);
        }

        public string ReadNullTerminatedString(long MaxSize)
        {
            // MaxSize is clamped to the bytes left, so a missing terminator ends the read at the
            // end of the stream instead of throwing.
            long remainingBytes = BaseStream.Length - Position;

            if (MaxSize > remainingBytes)
            {
                MaxSize = remainingBytes;
            }

            StringBuilder output = new StringBuilder();

            for (long i = 0; i < MaxSize; i++)
            {
                // Each byte becomes one char directly, a Latin-1 mapping, so multi-byte UTF-8 text
                // is not decoded; the terminating zero is consumed.
                char current = (char)this.ReadByte();

                if (current == 0x00)
                {
                    break;
                }

                output.Append(current);
            }          

            return output.ToString();
        }

        public RdmUid ReadUid()
        {
            return new RdmUid(ReadBytes(6));
        }

        public PhysicalAddress ReadMac()
        {
            return new PhysicalAddress(ReadBytes(6));
        }

        public IPv4Address ReadIPv4Address(bool BigEndian = false)
        {
            // With BigEndian true, the uint is taken as BinaryReader reads it, without the
            // reversal that ReadOctet4 applies.
            if (BigEndian)
            {
                return new IPv4Address(ReadUInt32());
            }

            return new IPv4Address(ReadOctet4());
        }

        private string TrimNull(string input)
        {
            int index = input.IndexOf('\0');

            if (index < 0)
            {
                return input;
            }

            return input.Substring(0, index);
        }

        public long Position
        {
            get
            {
                return this.BaseStream.Position;
            }
            set
            {
                this.BaseStream.Position = value;
            }
        }

        public long RemainingBytes
        {
            get
            {
                return this.BaseStream.Length - this.BaseStream.Position;
            }
        }

        /// <summary>
        /// Seeks backward count bytes from the current position; a negative count moves forward.
        /// </summary>
        public void Rewind(long count)
        {
            this.BaseStream.Seek(count * -1, SeekOrigin.Current);
        }

        public IPv6Address ReadIPv6Address()
        {
            throw new NotImplementedException();
        }

        public byte[] ReadToEnd()
        {
            int count = (int)(BaseStream.Length - Position);

            return ReadBytes(count);
        }

        public bool TryRead<T>(Func<T> readFunction, Action<T> setFunction, int length) where T : new()
        {
            // Only the caller-given length is checked, so it must match what readFunction
            // consumes. When too few bytes remain, nothing is read and setFunction receives new
            // T().
            if (RemainingBytes >= length)
            {
                T data = readFunction();

                setFunction(data);

                return true;
            }

            setFunction(new T());

            return false;
        }

        public bool TryRead<T>(Func<bool, T> readFunction, Action<T> setFunction, int length, bool endian) where T : new()
        {
            if (RemainingBytes >= length)
            {
                T data = readFunction(endian);

                setFunction(data);

                return true;
            }

            setFunction(new T());

            return false;
        }
    }
}
