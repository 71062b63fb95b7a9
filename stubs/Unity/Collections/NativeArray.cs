// Stand-in of Unity.Collections.NativeArray<T>: a typed view over a managed byte buffer (shared with whoever hands it out).
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid,
        None,
        Temp,
        TempJob,
        Persistent
    }

    public enum NativeArrayOptions
    {
        UninitializedMemory,
        ClearMemory
    }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        private byte[] m_Buffer;
        private int m_ByteOffset;
        private int m_Length;

        /// <summary>
        /// The allocator and options are ignored: memory is a zeroed managed array even for
        /// UninitializedMemory, and Allocator.Invalid or None is accepted where Unity throws.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
            : this(new byte[length * Unsafe.SizeOf<T>()], 0, length)
        {
        }

        public NativeArray(T[] array, Allocator allocator)
            : this(array.Length, allocator)
        {
            CopyFrom(array);
        }

        /// <summary>A view of <paramref name="length"/> elements over bytes that another object owns (mesh data streams).</summary>
        internal NativeArray(byte[] buffer, int byteOffset, int length)
        {
            m_Buffer = buffer;
            m_ByteOffset = byteOffset;
            m_Length = length;
        }

        public int Length => m_Length;

        public T this[int index]
        {
            get => AsSpan()[index];
            set => AsSpan()[index] = value;
        }

        internal Span<T> AsSpan()
        {
            if (m_Buffer == null)
            {
                throw new ObjectDisposedException("NativeArray");
            }
            return MemoryMarshal.Cast<byte, T>(m_Buffer.AsSpan(m_ByteOffset, m_Length * Unsafe.SizeOf<T>()));
        }

        public void CopyFrom(T[] array)
        {
            if (array.Length != m_Length)
            {
                throw new ArgumentException("source and destination length must be the same");
            }
            array.AsSpan().CopyTo(AsSpan());
        }

        public void CopyTo(T[] array)
        {
            if (array.Length != m_Length)
            {
                throw new ArgumentException("source and destination length must be the same");
            }
            AsSpan().CopyTo(array);
        }

        public T[] ToArray()
        {
            return AsSpan().ToArray();
        }

        public NativeSlice<T> Slice(int start, int length)
        {
            if (start < 0 || length < 0 || start + length > m_Length)
            {
                throw new ArgumentOutOfRangeException(nameof(start));
            }
            return new NativeSlice<T>(m_Buffer, m_ByteOffset + start * Unsafe.SizeOf<T>(), length);
        }

        /// <summary>
        /// Only this copy loses its buffer; other copies of the struct still read and write,
        /// whereas Unity frees the memory for every copy.
        /// </summary>
        public void Dispose()
        {
            m_Buffer = null;
        }
    }
}
