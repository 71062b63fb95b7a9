// Stand-in of Unity.Collections.NativeSlice<T>: a contiguous part of a NativeArray, over the same bytes.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    public struct NativeSlice<T> where T : struct
    {
        private readonly byte[] m_Buffer;
        private readonly int m_ByteOffset;
        private readonly int m_Length;

        internal NativeSlice(byte[] buffer, int byteOffset, int length)
        {
            m_Buffer = buffer;
            m_ByteOffset = byteOffset;
            m_Length = length;
        }

        public int Length => m_Length;

        public T this[int index]
        {
            get => Span[index];
            set => Span[index] = value;
        }

        /// <summary>
        /// Holds the bytes itself, so it still reads after its array's Dispose, where Unity's
        /// safety checks throw.
        /// </summary>
        private Span<T> Span => MemoryMarshal.Cast<byte, T>(m_Buffer.AsSpan(m_ByteOffset, m_Length * Unsafe.SizeOf<T>()));
    }
}
