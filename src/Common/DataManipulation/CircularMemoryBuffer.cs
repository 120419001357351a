using log4net;
using System;

namespace QuataNex.Common.DataManipulation
{
    /// <summary>
    /// A fixed size byte FIFO. Written and read from different threads, so every access takes the lock.
    /// </summary>
    public class CircularMemoryBuffer
    {
        private readonly byte[] buffer;
        private readonly object sync = new object();
        private int head;
        private int count;

        public CircularMemoryBuffer(int size, ILog log = null)
        {
            buffer = new byte[size];
        }

        public int AvailableData
        {
            get { lock (sync) return count; }
        }

        public int AvailableSpace
        {
            get { lock (sync) return buffer.Length - count; }
        }

        public bool CanRead
        {
            get { return AvailableData > 0; }
        }

        /// <summary>
        /// Writes what fits and returns the number of bytes written.
        /// </summary>
        public int Write(byte[] data, int offset, int length)
        {
            lock (sync)
            {
                int n = Math.Min(length, buffer.Length - count);
                for (int i = 0; i < n; i++)
                    buffer[(head + count + i) % buffer.Length] = data[offset + i];
                count += n;
                return n;
            }
        }

        /// <summary>
        /// Reads up to length bytes and returns the number read.
        /// </summary>
        public int Read(byte[] data, int offset, int length)
        {
            lock (sync)
            {
                int n = Math.Min(length, count);
                for (int i = 0; i < n; i++)
                    data[offset + i] = buffer[(head + i) % buffer.Length];
                head = (head + n) % buffer.Length;
                count -= n;
                return n;
            }
        }

        public int ReadAll(out byte[] data)
        {
            lock (sync)
            {
                data = new byte[count];
                return Read(data, 0, count);
            }
        }
    }
}
