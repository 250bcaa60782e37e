/*
 * Wraps a stream, tells from its first two bytes whether it starts with the gzip signature, and
 * still lets the reader see those bytes. The constructor reads the header once and sets
 * FormatType; Read then returns the saved header bytes before passing calls on to the wrapped
 * stream. The wrapper is read-only and forward-only, and it owns the wrapped stream, disposing it
 * with itself.
 */
using System;
using System.IO;

namespace Obtanix.Utility
{
    /// <summary>
    /// Tells the format of a stream from its first bytes, and reads the stream from its first byte.
    /// A MAP document is gzip-compressed XML.
    /// </summary>
    public class FormattedStream : Stream
    {
        public enum FormatTypes
        {
            Unknown,
            MapType
        }

        private static readonly byte[] GZipSignature = { 0x1f, 0x8b };

        private readonly Stream _stream;
        private readonly byte[] _header;
        private int _headerPosition;

        public FormattedStream(Stream stream)
        {
            _stream = stream;
            _header = new byte[GZipSignature.Length];
            // ReadAtLeast with throwOnEndOfStream false returns fewer bytes for a short stream
            // instead of throwing; for an empty stream count is 0, the header shrinks to nothing,
            // and the format is Unknown because the lengths differ.
            int count = stream.ReadAtLeast(_header, _header.Length, false);
            Array.Resize(ref _header, count);
            FormatType = _header.AsSpan().SequenceEqual(GZipSignature) ? FormatTypes.MapType : FormatTypes.Unknown;
        }

        public FormatTypes FormatType { get; }

        /// <summary>
        /// Gives the bytes read to tell the format first, then the rest of the stream.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // A call that reaches the header returns only header bytes: with both header bytes
            // pending and count 4096 it returns 2, and the next call reads from the wrapped
            // stream.
            if (_headerPosition < _header.Length)
            {
                int headerCount = Math.Min(count, _header.Length - _headerPosition);
                Array.Copy(_header, _headerPosition, buffer, offset, headerCount);
                _headerPosition += headerCount;
                return headerCount;
            }
            return _stream.Read(buffer, offset, count);
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _stream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
