using System;

namespace QuataNex.Common
{
    /// <summary>
    /// A fixed capacity ring. PushFront puts the newest item at index 0; when full the oldest falls out.
    /// </summary>
    public class CircularBuffer<T>
    {
        private readonly T[] buffer;
        private int start;
        private int size;

        public CircularBuffer(int capacity)
        {
            buffer = new T[capacity];
        }

        public int Size
        {
            get { return size; }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= size)
                    throw new IndexOutOfRangeException();
                return buffer[(start + index) % buffer.Length];
            }
        }

        public void PushFront(T item)
        {
            start = (start + buffer.Length - 1) % buffer.Length;
            buffer[start] = item;
            if (size < buffer.Length)
                size++;
        }
    }
}
