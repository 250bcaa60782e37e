using System;
using System.Text;

namespace Obtanix.Utility
{
    /// <summary>
    /// Maps a SID String's Encoding attribute to the encoding it names, and back.
    /// </summary>
    public static class EncodingMap
    {
        private static readonly string[] EncodingNames = { "ASCII", "UTF-8", "UTF-16" };
        // UTF-8 without a preamble; UTF-16 with its 2-byte preamble.
        private static readonly Encoding[] Encodings = { Encoding.ASCII, new UTF8Encoding(false), Encoding.Unicode };

        public static Encoding GetEncoding(string encodingName)
        {
            int index = Array.IndexOf(EncodingNames, encodingName);
            if (index < 0)
            {
                throw new ArgumentException(string.Format("Unsupported string encoding ({0}) in SID file.", encodingName));
            }
            return Encodings[index];
        }

        public static string GetEncodingString(Encoding encoding)
        {
            int index = Array.IndexOf(Encodings, encoding);
            if (index < 0)
            {
                throw new ArgumentException(string.Format("Unsupported string encoding ({0}).", encoding.WebName));
            }
            return EncodingNames[index];
        }
    }
}
