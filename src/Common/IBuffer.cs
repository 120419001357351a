using System;
using System.Linq;
using QuataNex.Common.Ethernet;

namespace QuataNex.Common {
    /// <summary>
    /// Base class for working with byte buffers. This class allows you to make copies of the buffer based on a given offset and length.
    /// This class is similar to an array of bytes, with the addition of copy methods. It also contains several methods to get and
    /// set different size items in the byte array.
    /// </summary>
    public class IBuffer : IByte
    {
        #region Properties

        /// <summary>
        /// Gets the raw buffer passed in.
        /// </summary>
        internal byte[] RawBuffer { get; private set; }

        /// <summary>
        /// Gets the offset of the buffer from the start.
        /// </summary>
        public UInt32 Offset { get; private set; }

        /// <summary>
        /// Gets the length of the buffer from the offset.
        /// </summary>
        public UInt32 Length { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the buffer to a new empty byte array of the given size.
        /// </summary>
        /// <param name="bufferSize">The size of the buffer to create.</param>
        internal void SetBuffer(uint bufferSize)
        {
            // The array is created here and owned by this buffer alone; offset is zero and length
            // equals the requested size, so a size of 0 gives an empty buffer in which every index
            // is out of range.
            this.SetBuffer(new byte[(int)bufferSize], 0, bufferSize);
        }

        /// <summary>
        /// Checks if the buffer is null, if not goes on to set the buffer.
        /// </summary>
        /// <param name="buffer">The buffer to copy from.</param>
        internal void SetBuffer(byte[] buffer)
        {
            // A null array leaves RawBuffer, Offset and Length as they were instead of throwing,
            // unlike the three-argument overload.
            if (buffer != null)
                this.SetBuffer(buffer, 0, (uint)buffer.Length);
        }

        /// <summary>
        /// Sets the buffer from a given other byte array given an offset and length.
        /// </summary>
        /// <param name="buffer">The byte array to copy from.</param>
        /// <param name="offset">The offset in the original byte array to start copying.</param>
        /// <param name="length">The length of the original copy to take.</param>
        internal void SetBuffer(byte[] buffer, uint offset, uint length)
        {

            //Check buffers
            if (buffer == null)
                throw new ArgumentNullException();
            // An offset equal to the array length is accepted, so a zero-length view can sit at
            // the very end of the array.
            if (buffer.Length < offset)
                throw new ArgumentException("Offset is outside of the buffer.");
            // Offset plus length may equal the array length exactly; e.g. a 10-byte array accepts
            // offset 6 with length 4 but rejects offset 6 with length 5.
            if (buffer.Length < offset + length)
                throw new ArgumentException("Buffer is not long enough.");

            // The array is kept by reference, so writes through this buffer are seen by every
            // other buffer built on the same array.
            this.RawBuffer = buffer;
            this.Offset = offset;
            this.Length = length;
        }

        /// <summary>
        /// Makes a copy of the current buffer object.
        /// </summary>
        /// <returns>A new byte array that is a copy of this buffer.</returns>
        public byte[] MakeCopyOfBuffer()
        {
            // Unlike the constructors, this copies the bytes, so changes to the returned array do
            // not reach the buffer. E.g. Offset 4 and Length 3 copy RawBuffer[4], [5] and [6] into
            // a new 3-byte array.
            byte[] returnValue = new byte[this.Length];
            Buffer.BlockCopy(this.RawBuffer, (int)this.Offset, returnValue, 0, (int)this.Length);
            return returnValue;
        }

        #endregion

        //Public Constructors
        #region Constructors

        internal IBuffer()
        { 
            //These functions are ones that actually get or set the properties this object is representing. By having them as functions, this allows
            //us to change the properties that are actually being pointed to. This is a handling necessity because we don't know what we are pointing to
            //in the buffer.
            //We only need to set these once, as we are only initialising values in the underlying buffer.
            GetFunc = getFunc;
            SetAction = setAction;
            HasValueFunc = hasValueFunc;
        }
        
        /// <summary>
        /// Create a buffer from the entire length of another buffer.
        /// Strongly ties this buffer to the other buffer.
        /// </summary>
        /// <param name="buffer">The byte array to create the buffer from.</param>
        public IBuffer(byte[] buffer) : this(buffer, 0, (uint)buffer.Length) { }

        /// <summary>
        /// Create a buffer from another buffer.
        /// Strongly ties this buffer to the other buffer.
        /// </summary>
        /// <param name="buffer">The byte array to create the buffer from.</param>
        public IBuffer(IBuffer buffer) : this(buffer.RawBuffer, buffer.Offset, buffer.Length) { }
        
        /// <summary>
        /// Create a buffer from another buffer using a specified offset and length.
        /// Strongly ties this buffer to the other buffer.
        /// </summary>
        /// <param name="buffer">The buffer to create the buffer from.</param>
        /// <param name="offset">The offset in the original buffer to start copying.</param>
        /// <param name="length">The length of the original copy to take.</param>
        public IBuffer(IBuffer buffer, uint offset, uint length) : this(buffer.RawBuffer, buffer.Offset + offset, length) { }

        /// <summary>
        /// Create a buffer from another byte array using a specified offset and length.
        /// Strongly ties this buffer to the other byte array.
        /// </summary>
        /// <param name="buffer">The byte array to create the buffer from.</param>
        /// <param name="offset">The offset in the original byte array to start copying.</param>
        /// <param name="length">The length of the original copy to take.</param>
        /// <exception cref="ArgumentNullException">Thrown when the given buffer is null.</exception>
        /// <exception cref="ArgumentException">Thrown when the length wanted is too long for the buffer.</exception>
        public IBuffer(byte[] buffer, uint offset, uint length) : this()
        {
            this.SetBuffer(buffer, offset, length);
        }

        /// <summary>
        /// Create a buffer from an empty buffer with specified size.
        /// Strongly ties this buffer to the newly created empty buffer.
        /// </summary>
        /// <param name="bufferSize">The size of the buffer to be created.</param>
        public IBuffer(uint bufferSize) : this()
        {
            this.SetBuffer(bufferSize);
        }

        #endregion

        //Private functions
        #region Private methods

        /// <summary>
        /// Private function to extract items from the array directly (as in get one Myte/byte item at a time).
        /// Think of an array accessor [].
        /// </summary>
        /// <param name="index">The index in the buffer to get the byte at.</param>
        /// <returns>A byte value from the index specified in the function.</returns>
        private byte getFunc(UInt32 index)
        {
            // The index is relative to Offset and checked against Length, so reads stay inside
            // this view even when the underlying array continues past it.
            if (index >= this.Length)
                throw new IndexOutOfRangeException();
            return RawBuffer[index + this.Offset];
        }

        /// <summary>
        /// Private function to set items in the array directly (as in set one Myte/byte item at a time).
        /// Think of an array accessor [].
        /// </summary>
        /// <param name="index">The index of the array to set the value at.</param>
        /// <param name="value">The value to set the buffer at the index.</param>
        private void setAction(UInt32 index, byte value)
        {
            if (index >= this.Length)
                throw new IndexOutOfRangeException();
            // Writes go straight into the shared array at Offset + index, so a view made with
            // GetArray writes into the bytes of the buffer it came from.
            RawBuffer[index + this.Offset] = value;
        }

        /// <summary>
        /// True only for indexes below Length, the same range getFunc and setAction accept; this
        /// check never throws.
        /// </summary>
        private bool hasValueFunc(uint index)
        {
            return index < Length;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Gets a sixteen bit unsigned number given the position to start getting in the buffer.
        /// </summary>
        /// <param name="position">The location in the buffer to start getting the item.</param>
        /// <param name="BigEndian">The configuration of bytes to assume when getting the number.</param>
        /// <returns>A unsigned short contained in the buffer given a position.</returns>
        //A char is 2 bytes, so we will assume that when we are getting a char from the byte array we need two bytes
        public virtual UInt16 GetUInt16(uint position, bool BigEndian = true)
        {
            IBuffer buffer = this;
            try
            {
                // E.g. bytes 0x12 then 0x34 at position read as 0x1234 big-endian and as 0x3412
                // little-endian.
                UInt16 result; 
                //Check if we are reading from a different endianness, many times with packets you are reading from a different one.
                if (BigEndian)
                {
                    //We shift by the length of the char we are reading in so we read two bytes at a time.
                    result = (ushort)(buffer[position] << 8);

                    //We then write with an OR to bring in the other byte inside of the char.
                    result |= buffer[position + 1];
                }
                else
                {
                    //Same thing as above, but we read in LSB first.
                    result = (ushort)(buffer[position + 1] << 8);
                    result |= buffer[position];
                }
                return result;
            }
            catch
            {
                // Any failure, including an index at or past Length, is rethrown as
                // IndexOutOfRangeException without the original exception.
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Sets a sixteen bit unsigned number given the position to start setting in the buffer.
        /// </summary>
        /// <param name="position">The location in the buffer to start setting the item.</param>
        /// <param name="value">The number to set into the buffer.</param>
        /// <param name="BigEndian">The configuration of bytes to assume when setting the number.</param>
        public virtual void SetUInt16(uint position, ushort value, bool BigEndian = true)
        {
            IBuffer buffer = this;
            try
            {
                //Getting the least significant byte, what we get from the passed in received value.
                byte firstByteToSet;
                //Getting the MSB, which is found by shifting eight.
                byte lastByteToSet = (byte)(value >> 8);
                // The byte casts keep only the low eight bits, so 0xABCD splits into 0xCD here and
                // 0xAB in lastByteToSet.
                firstByteToSet = (byte)value;
                if (BigEndian)
                {
                    //We have to swap the endianness here to put the value in properly.
                    buffer[position] = lastByteToSet;
                    // If position + 1 is out of range, the byte at position has already been
                    // written when the exception is thrown.
                    buffer[position + 1] = firstByteToSet;
                }
                else
                {
                    buffer[position + 1] = lastByteToSet;
                    buffer[position] = firstByteToSet; //Get the bottom byte
                }
            }
            catch
            {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets a sixteen bit signed number given the position to start getting in the buffer.
        /// </summary>
        /// <param name="position">The location in the buffer to start getting the item.</param>
        /// <param name="BigEndian">The configuration of bytes to assume when getting the number.</param>
        /// <returns>A signed short contained in the buffer given a position.</returns>
        public virtual Int16 GetSInt16(uint position, bool BigEndian = true)
        {
            // The cast reinterprets the two bytes as two's complement in the default unchecked
            // context, so 0xFFFF reads as -1 and 0x8000 as -32768.
            return (Int16)GetUInt16(position, BigEndian);
        }

        /// <summary>
        /// Sets a sixteen bit signed number given the position to start setting in the buffer.
        /// </summary>
        /// <param name="position">The location in the buffer to start setting the item.</param>
        /// <param name="value">The number to set into the buffer.</param>
        /// <param name="BigEndian">The configuration of bytes to assume when setting the number.</param>
        public virtual void SetSInt16(uint position, Int16 value, bool BigEndian = true)
        {
            // The byte layout matches the unsigned form; e.g. -1 is written as 0xFF 0xFF.
            SetUInt16(position, (UInt16)value, BigEndian);
        }

        /// <summary>
        /// Gets a thirty two bit unsigned number given the position to start getting in the buffer.
        /// </summary>
        /// <param name="position">The location in the buffer to start getting the item.</param>
        /// <param name="BigEndian">The configuration of bytes to assume when getting the number.</param>
        /// <returns>An unsigned integer contained in the buffer given a position.</returns>
        public virtual UInt32 GetUInt32(uint position, bool BigEndian = true)
        {
            IBuffer buffer = this;
            if(buffer == null) {
                throw new ArgumentNullException();
            }
            try
            {
                // Each byte is ORed into the low eight bits and then shifted up, so the first byte
                // read ends in bits 24-31. E.g. 0x01 0x02 0x03 0x04 reads as 0x01020304 big-endian
                // and as 0x04030201 little-endian.
                uint result = 0;
                //Check the endianness again.
                if (BigEndian)
                {
                    //Four bytes and as such we have to shift more and OR more after each make more space.
                    result |= buffer[position];
                    result <<= 8;
                    result |= buffer[position + 1];
                    result <<= 8;
                    result |= buffer[position + 2];
                    result <<= 8;
                    result |= buffer[position + 3];
                }
                else
                {
                    //Do the same again, but reverse the order that we assign our values. 
                    result |= buffer[position + 3];
                    result <<= 8;
                    result |= buffer[position + 2];
                    result <<= 8;
                    result |= buffer[position + 1];
                    result <<= 8;
                    result |= buffer[position];
                }
                return result;
            }
            catch
            {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Sets a thirty two bit unsigned number given the position to start setting in the buffer.
        /// </summary>
        /// <param name="position">The location in the buffer to start setting the item.</param>
        /// <param name="value">The number to set into the buffer.</param>
        /// <param name="BigEndian">The configuration of bytes to assume when setting the number.</param>
        public virtual void SetUInt32(uint position, uint value, bool BigEndian = true)
        {
            IBuffer buffer = this;
            try
            {
                //Set every byte to the appropriate value.
                byte firstByteToSet; 
                byte secondByteToSet;
                byte thirdByteToSet;
                byte lastByteToSet = 0;
                // Each shift and byte cast picks one octet; 0x11223344 gives first 0x44, second
                // 0x33, third 0x22 and last 0x11.
                firstByteToSet = (byte)value;
                secondByteToSet = (byte)(value >> 8);
                thirdByteToSet = (byte)(value >> 16);
                lastByteToSet = (byte)(value >> 24);
                if (BigEndian)
                {
                    //Set the endianness for each byte.
                    buffer[position] = lastByteToSet;
                    buffer[position + 1] = thirdByteToSet;
                    buffer[position + 2] = secondByteToSet;
                    buffer[position + 3] = firstByteToSet;
                }
                else
                {
                    buffer[position + 3] = lastByteToSet;
                    buffer[position + 2] = thirdByteToSet;
                    buffer[position + 1] = secondByteToSet;
                    buffer[position] = firstByteToSet; //Get the bottom byte
                }
            }
            catch
            {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets a array of bytes from the buffer at a given position and length.
        /// </summary>
        /// <param name="position">The position to start at in the buffer.</param>
        /// <param name="length">The length of the array to take.</param>
        /// <returns>A buffer tied to the requested part of this buffer.</returns>
        public virtual IBuffer GetArray(uint position, uint length)
        {
            // This returns a view, not a copy. The position is added to this buffer's Offset, and
            // the range is checked against the whole underlying array, not against this buffer's
            // Length.
            return new IBuffer(this, position, length);
        }

        /// <summary>
        /// Sets an array to this buffer outright from position given.
        /// </summary>
        /// <param name="position">The position to start at in the buffer.</param>
        /// <param name="array">The array of bytes to copy into the buffer.</param>
        /// <param name="length">The number of bytes to write, padded with zeros when the array is shorter.</param>
        public virtual void SetArray(uint position, byte[] array, uint length)
        {
            // l is the number of bytes taken from array, and the remaining length - l bytes are
            // zero-filled. E.g. length 5 with a 3-byte array writes 3 bytes and then 2 zeros; a
            // longer array is cut at length.
            uint l = length;
            if(array.Length < length) {
                l = (uint)array.Length;
            }
            for(uint i = 0; i < l; i++) {
                this[position + i] = array[i];
            }
            // Counting carries on from l, so this loop runs only when array was shorter than
            // length.
            for(; l < length; l++) {
                this[position + l] = 0;
            }
        }

        /// <summary>
        /// Gets bytes from the buffer and converts to a character array to return the string representation.
        /// </summary>
        /// <param name="position">The position to start copying from the buffer.</param>
        /// <param name="length">The length to copy from the buffer.</param>
        /// <returns>A string gathered from the buffer.</returns>
        public virtual string GetString(uint position, uint length) {
            // The temporary view checks the range before any bytes are converted.
            return Helper.CharArrayToStr(new IBuffer(this, position, length).ToArray());
        }

        /// <summary>
        /// Sets the string into the buffer wholly and with a fixed length.
        /// </summary>
        /// <param name="position">The position to start in the buffer.</param>
        /// <param name="availableLength">The length of buffer that is available for the string.</param>
        /// <param name="MaxLength">The maximum length of string to write into the buffer.</param>
        /// <param name="str">The string to write to the buffer.</param>
        public virtual void SetString(uint position, int availableLength, int MaxLength, string str) {
            //Min chooses the smallest size from the two. So if we were told to use the max length but the we only have 4 available, we'll use 4.
            int len = Math.Min(availableLength, MaxLength);
            //We insert the string with nulls at the end.
            byte[] array = Helper.StrToCharArray(str, len, false);
            //Go over each slot in the buffer.
            for(uint i = 0; i < len; i++) {
                // The index is relative to position, so exactly len bytes are written from
                // position onward whatever the string length, and array must hold at least len
                // bytes.
                this[i + position] = array[i];
            }
        }

        #endregion
    }
}
