// Stand-in for Unity.Netcode's FastBufferWriter, FastBufferReader and BufferSerializer: values written to and read back from a byte buffer.
using System;
using System.Runtime.InteropServices;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

namespace Unity.Netcode
{
    /// <summary>A value that writes itself to, and reads itself from, a netcode buffer.</summary>
    public interface INetworkSerializable
    {
        void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
    }

    public interface IReaderWriter
    {
        bool IsReader { get; }
        FastBufferReader GetFastBufferReader();
        FastBufferWriter GetFastBufferWriter();
    }

    /// <summary>Hands an INetworkSerializable the buffer it writes to or reads from.</summary>
    public struct BufferSerializer<TReaderWriter> where TReaderWriter : IReaderWriter
    {
        /// <summary>
        /// Unlike the package's BufferSerializer, this one offers no SerializeValue or IsWriter, so
        /// an INetworkSerializable has to fetch the reader or writer itself.
        /// </summary>
        readonly TReaderWriter m_Implementation;
        internal BufferSerializer(TReaderWriter implementation) { m_Implementation = implementation; }
        public bool IsReader => m_Implementation.IsReader;
        public FastBufferReader GetFastBufferReader() => m_Implementation.GetFastBufferReader();
        public FastBufferWriter GetFastBufferWriter() => m_Implementation.GetFastBufferWriter();
    }

    public struct BufferSerializerReader : IReaderWriter
    {
        readonly FastBufferReader m_Reader;
        internal BufferSerializerReader(FastBufferReader reader) { m_Reader = reader; }
        public bool IsReader => true;
        public FastBufferReader GetFastBufferReader() => m_Reader;
        public FastBufferWriter GetFastBufferWriter() =>
            throw new InvalidOperationException("Cannot retrieve a FastBufferWriter from a serializer where IsWriter = false");
    }

    public struct BufferSerializerWriter : IReaderWriter
    {
        readonly FastBufferWriter m_Writer;
        internal BufferSerializerWriter(FastBufferWriter writer) { m_Writer = writer; }
        public bool IsReader => false;
        public FastBufferReader GetFastBufferReader() =>
            throw new InvalidOperationException("Cannot retrieve a FastBufferReader from a serializer where IsReader = false");
        public FastBufferWriter GetFastBufferWriter() => m_Writer;
    }

    /// <summary>Writes values one after another into a byte buffer that grows up to its maximum size.</summary>
    public sealed class FastBufferWriter : IDisposable
    {
        byte[] m_Buffer;
        readonly int m_MaxSize;

        /// <summary>
        /// The allocator argument is ignored and the buffer is a managed array, unlike the package,
        /// which allocates native memory with it.
        /// </summary>
        public FastBufferWriter(int size, Allocator allocator, int maxSize = -1)
        {
            m_Buffer = new byte[size];
            m_MaxSize = Math.Max(size, maxSize);
        }

        public int Position { get; private set; }
        public int Length { get; private set; }

        public void WriteValueSafe<T>(in T value) where T : unmanaged
        {
            int size = UnsafeUtility.SizeOf<T>();
            int end = Position + size;
            if (end > m_Buffer.Length)
            {
                if (end > m_MaxSize)
                    throw new OverflowException("Writing past the end of the buffer");
                Array.Resize(ref m_Buffer, Math.Min(m_MaxSize, Math.Max(end, m_Buffer.Length * 2)));
            }
            MemoryMarshal.Write(m_Buffer.AsSpan(Position), in value);
            Position = end;
            Length = Math.Max(Length, end);
        }

        public void WriteNetworkSerializable<T>(in T value) where T : INetworkSerializable =>
            value.NetworkSerialize(new BufferSerializer<BufferSerializerWriter>(new BufferSerializerWriter(this)));

        public byte[] ToArray() => m_Buffer.AsSpan(0, Length).ToArray();

        /// <summary>
        /// Dispose does nothing here, while the package's writer frees its native buffer.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Reads values back, in the order they were written, from a byte buffer.</summary>
    public sealed class FastBufferReader : IDisposable
    {
        readonly byte[] m_Buffer;

        public FastBufferReader(FastBufferWriter writer, Allocator allocator) { m_Buffer = writer.ToArray(); }

        public int Position { get; private set; }

        public void ReadValueSafe<T>(out T value) where T : unmanaged
        {
            int size = UnsafeUtility.SizeOf<T>();
            if (Position + size > m_Buffer.Length)
                throw new OverflowException("Reading past the end of the buffer");
            value = MemoryMarshal.Read<T>(m_Buffer.AsSpan(Position, size));
            Position += size;
        }

        public void ReadNetworkSerializable<T>(out T value) where T : INetworkSerializable, new()
        {
            value = new T();
            value.NetworkSerialize(new BufferSerializer<BufferSerializerReader>(new BufferSerializerReader(this)));
        }

        public void Dispose() { }
    }
}
