using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Obtanix.Utility
{
    /// <summary>
    /// Reads and writes Servlink values on a stream, most significant byte first.
    /// </summary>
    public class DataStream
    {
        private readonly Stream _stream;

        public DataStream(Stream stream)
        {
            _stream = stream;
        }

        public void WriteUInt8(byte value)
        {
            _stream.WriteByte(value);
        }

        public void WriteUInt32(uint value)
        {
            byte[] bytes = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(bytes, value);
            _stream.Write(bytes, 0, bytes.Length);
        }

        public uint ReadUInt32()
        {
            return BinaryPrimitives.ReadUInt32BigEndian(ReadBytes(4));
        }

        /// <summary>
        /// Writes the encoded text followed by a null character of the same encoding.
        /// </summary>
        public void WriteString(string value, Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(value + '\0');
            _stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads characters up to and including the null character, and returns the text before it.
        /// </summary>
        public string ReadString(Encoding encoding)
        {
            int nullSize = encoding.GetByteCount("\0");
            MemoryStream text = new MemoryStream();
            byte[] character = ReadBytes(nullSize);
            while (Array.Exists(character, b => b != 0))
            {
                text.Write(character, 0, nullSize);
                character = ReadBytes(nullSize);
            }
            return encoding.GetString(text.ToArray());
        }

        /// <summary>
        /// A timer is sent as a 32-bit count of resolution steps.
        /// </summary>
        public void WriteTimer(TimeSpan value, float resolutionSeconds)
        {
            // Decimal keeps a resolution such as 0.01 exact, so a value read back matches the one written.
            WriteUInt32(checked((uint)Math.Round((decimal)value.TotalSeconds / (decimal)resolutionSeconds)));
        }

        public TimeSpan ReadTimer(float resolutionSeconds)
        {
            return TimeSpan.FromSeconds((double)(ReadUInt32() * (decimal)resolutionSeconds));
        }

        private byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            _stream.ReadExactly(bytes, 0, count);
            return bytes;
        }
    }
}
