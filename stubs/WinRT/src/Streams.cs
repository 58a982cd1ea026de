// Part of the WinRT stand-in (see Foundation.cs): called members only; no adapter, no radio.
using System;
using System.Collections.Generic;

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal sealed class ByteBuffer : IBuffer
    {
        internal ByteBuffer(byte[] bytes) => Bytes = bytes;
        internal byte[] Bytes { get; }
        public uint Length => (uint)Bytes.Length;
    }

    public sealed class DataWriter : IDisposable
    {
        readonly List<byte> _Bytes = new List<byte>();

        public void WriteBytes(byte[] value) => _Bytes.AddRange(value);

        /// <summary>
        /// The bytes written so far as a buffer; the writer starts empty again.
        /// </summary>
        public IBuffer DetachBuffer()
        {
            var buffer = new ByteBuffer(_Bytes.ToArray());
            _Bytes.Clear();
            return buffer;
        }

        public void Dispose() { }
    }

    public sealed class DataReader : IDisposable
    {
        readonly byte[] _Bytes;
        int _Position;

        DataReader(byte[] bytes) => _Bytes = bytes;

        public static DataReader FromBuffer(IBuffer buffer) => new DataReader(((ByteBuffer)buffer).Bytes);

        /// <summary>
        /// Fills value from the current position; throws when fewer bytes are left.
        /// </summary>
        public void ReadBytes(byte[] value)
        {
            if (_Bytes.Length - _Position < value.Length)
                throw new InvalidOperationException("Not enough bytes left in the buffer.");
            Array.Copy(_Bytes, _Position, value, 0, value.Length);
            _Position += value.Length;
        }

        public void Dispose() { }
    }
}
