using QuataNex.Common.Ethernet;
using QuataNex.Common.Protocols.E120;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO;

namespace QuataNex.Common.Protocols
{
    /// <summary>
    /// A wrapper class to write Big-Endian binary data to a stream.
    /// </summary>
    public class EthernetBinaryWriter : BinaryWriter
    {
        /// <summary>
        /// Serialises into a fresh MemoryStream. ToArray copies the whole stream, whatever the
        /// current position.
        /// </summary>
        public static byte[] ToArray(BinaryPacket packet)
        {
            EthernetBinaryWriter writer = new EthernetBinaryWriter();

            packet.WritePacket(writer);

            return writer.ToArray();
        }

        public EthernetBinaryWriter(Stream input) : base(input)
        {
        }

        public EthernetBinaryWriter() : base(new MemoryStream())
        {

        }

        public void WriteArray(params byte[] values)
        {
            Write(values);
        }

        /// <summary>
        /// Writes a single byte to the stream.
        /// </summary>
        /// <param name="value">Byte to write</param>
        public void WriteByte(byte value)
        {            
            base.Write(value);
        }

        /// <summary>
        /// An alias for the Write(Int16) function.
        /// </summary>
        /// <param name="value"></param>
        public void WriteShort(Int16 value)
        {
            base.Write(value);
        }

        /// <summary>
        /// Writes a 16-bit octet.
        /// </summary>
        /// <param name="value"></param>
        public void WriteOctet(Int16 value)
        {
            // HostToNetworkOrder swaps only on little-endian hosts, so the bytes are big-endian on
            // every host.
            base.Write(IPAddress.HostToNetworkOrder(value));
        }

        /// <summary>
        /// Writes a 32-bit octet.
        /// </summary>
        /// <param name="value"></param>
        public void WriteOctet(Int32 value)
        {
            base.Write(IPAddress.HostToNetworkOrder(value));
        }

        /// <summary>
        /// Writes a 64-bit octet.
        /// </summary>
        /// <param name="value"></param>
        public void WriteOctet(Int64 value)
        {
            base.Write(IPAddress.HostToNetworkOrder(value));
        }

        /// <summary>
        /// Writes a 16-bit unsigned octet.
        /// </summary>
        /// <param name="value"></param>
        public void WriteOctet(UInt16 value)
        {
            // Unsigned overloads use Helper.ReverseBytes because HostToNetworkOrder has no
            // unsigned overloads.
            base.Write(Helper.ReverseBytes(value));
        }

        /// <summary>
        /// Writes a 32-bit unsigned octet.
        /// </summary>
        /// <param name="value"></param>
        public void WriteOctet(UInt32 value)
        {
            base.Write(Helper.ReverseBytes(value));
        }

        /// <summary>
        /// Writes a 64-bit unsigned octet.
        /// </summary>
        /// <param name="value"></param>
        public void WriteOctet(UInt64 value)
        {
            base.Write(Helper.ReverseBytes(value));
        }

        /// <summary>
        /// Write a string using UTF-8 encoding. String is truncated or filled with zeros to be in length longth as length specified.
        /// </summary>
        /// <param name="value">String to encode</param>
        /// <param name="length">Desired string length.</param>
        public void WriteUtf8String(string value, int length)
        {
            // Short strings are NUL-padded to length. Long ones are cut at byte length, which can
            // split a multi-byte UTF-8 character.
            var bytesUtf8 = System.Text.Encoding.UTF8.GetBytes(value);

            if (bytesUtf8.Length < length)
            {
                Write(bytesUtf8);
                Write(new byte[length - bytesUtf8.Length]);
                return;
            }

            WriteArray(bytesUtf8.Take(length).ToArray());
        }

        public void Write(Guid value)
        {
            byte[] bytes = value.ToByteArray();

            if (bytes.Length != 16)
            {
                throw new Exception("GUID Length is wrong");
            }

            // Guid.ToByteArray stores the first three fields little-endian. They are rewritten
            // big-endian, and the final 8 bytes are copied unchanged.
            WriteOctet(BitConverter.ToUInt32(bytes, 0));
            WriteOctet(BitConverter.ToUInt16(bytes, 4));
            WriteOctet(BitConverter.ToUInt16(bytes, 6));

            WriteArray(bytes[8], bytes[9], bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15]);
        }

        public void Write(RdmUid value)
        {
            Write(value.ToByteArray());
        }

        public void Write(PhysicalAddress value)
        {
            Write(value.GetAddressBytes());
        }

        /// <summary>
        /// Gets a stream position.
        /// </summary>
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

        /// <summary>
        /// Overwrites one byte, e.g. a length field once it is known, then returns to the write
        /// position, so later writes continue where they were.
        /// </summary>
        public void WriteAtPosition(byte value, long offset, SeekOrigin origin = SeekOrigin.Begin)
        {
            // Cache the current position.
            var cachedPosition = this.Position;

            // Write new number.
            this.BaseStream.Seek(offset, origin);
            base.Write(value);

            // Restore the stream position.
            this.Position = cachedPosition;
        }

        /// <summary>
        /// The offset is always from the start of the stream. Writing past the current end
        /// lengthens the stream and leaves that region part of it.
        /// </summary>
        public void WriteAtPosition(long offset, params byte[] values)
        {
            // Cache the current position.
            var cachedPosition = this.Position;

            // Write new number.
            this.BaseStream.Seek(offset, SeekOrigin.Begin);

            foreach (byte value in values)
            {
                base.Write(value);
            }

            // Restore the stream position.
            this.Position = cachedPosition;
        }

        internal byte[] ToArray()
        {
            if (BaseStream is MemoryStream bytestream)
            {
                return bytestream.ToArray();
            }
            else
            {
                throw new Exception("Base stream is not a MemoryStream");
            }
        }

        /// <summary>
        /// Reserves offset bytes and returns the old position, so the caller can fill them later
        /// with WriteAtPosition.
        /// </summary>
        public long MoveForward(long offset = 1L)
        {
            long pos = Position;

            Position += offset;

            return pos;
        }

        public void Write(IPAddress ipAddress)
        {
            if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
            {
                // GetAddressBytes is already in network order. An address family other than IPv4
                // or IPv6 writes nothing.
                Write(ipAddress.GetAddressBytes());
            }
            else if (ipAddress.AddressFamily == AddressFamily.InterNetworkV6)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The same convention as ReadIPv4Address: BigEndian true writes the stored value with no
        /// swap.
        /// </summary>
        public void Write(IPv4Address ipAddress, bool BigEndian = false)
        {
            uint address = ipAddress.Address;

            if (BigEndian)
            {
                base.Write(address);
            }
            else
            {
                WriteOctet(address);
            }
        }

        public void Write(IPv6Address ipAddress)
        {
            throw new NotImplementedException();
        }
    }
}
