using System;

namespace Utils
{
    /// <summary>
    /// Fixed-capacity buffer; pushing onto a full buffer drops the element at the other end.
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

        public void PushFront(T item)
        {
            start = (start + buffer.Length - 1) % buffer.Length;
            buffer[start] = item;
            if (size < buffer.Length)
            {
                size++;
            }
        }

        /// <summary>
        /// Front first.
        /// </summary>
        public T[] ToArray()
        {
            T[] result = new T[size];
            for (int i = 0; i < size; i++)
            {
                result[i] = buffer[(start + i) % buffer.Length];
            }
            return result;
        }

        public void Clear()
        {
            Array.Clear(buffer, 0, buffer.Length);
            start = 0;
            size = 0;
        }
    }
}
