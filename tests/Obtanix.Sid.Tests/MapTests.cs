/*
 * Checks that MapDocumentReader yields the same parameter-mapping XML whether it gets plain text
 * or GZip-compressed bytes, from a stream or from a file path. Each reader goes through
 * AssertReadsTheMap, which deserializes its XmlRead into SidSourceSetElements and checks one set
 * holding two sources and one conversion. Two values it checks are absent from the text, so they
 * must come from the deserialized types' own defaults.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Serialization;
using Obtanix.SidParameterMapper;
using Xunit;

namespace Obtanix.Sid.Tests
{
    public class MapTests
    {
        /// <summary>
        /// Single-quoted attributes are valid XML. Default omits FromSid and ExpressionData omits
        /// Offset, so the later checks for "Yes" and "0" test filled-in values rather than parsed
        /// text.
        /// </summary>
        private const string Map =
            "<ArrayOfSidSourceSetElement><SidSourceSetElement>" +
            "<SidSources><SidSource Specification='Spec-1' /><SidSource Specification='Spec-2' /></SidSources>" +
            "<Conversions><Conversion FromParameter='_A._B' ToParameter='A.B'><Default OverrideValue='5' /><ExpressionData Multiplier='10' /></Conversion></Conversions>" +
            "</SidSourceSetElement></ArrayOfSidSourceSetElement>";

        /// <summary>
        /// The GZipStream is disposed before ToArray so its last block and footer reach the memory
        /// stream; MemoryStream.ToArray still works after the stream is closed.
        /// </summary>
        private static byte[] Compressed()
        {
            MemoryStream compressed = new MemoryStream();
            using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress))
            {
                gzip.Write(Encoding.UTF8.GetBytes(Map));
            }
            return compressed.ToArray();
        }

        private static void AssertReadsTheMap(MapDocumentReader reader)
        {
            var sets = (SidSourceSetElements)new XmlSerializer(typeof(SidSourceSetElements)).Deserialize(reader.XmlRead);
            // Dispose comes only after Deserialize has consumed XmlRead.
            reader.Dispose();

            SidSourceSetElement set = Assert.Single(sets);
            Assert.Equal(new[] { "Spec-1", "Spec-2" }, set.SidSources.ConvertAll(source => source.Specification));
            ConversionElement conversion = Assert.Single(set.Conversions);
            Assert.Equal("_A._B", conversion.FromParameter);
            Assert.Equal("A.B", conversion.ToParameter);
            Assert.Equal("5", conversion.Default.OverrideValue);
            Assert.Equal("Yes", conversion.Default.FromSid);
            Assert.Equal("10", conversion.ExpressionData.Multiplier);
            Assert.Equal("0", conversion.ExpressionData.Offset);
        }

        [Fact]
        public void ReadsPlainAndCompressedMapsFromStreams()
        {
            AssertReadsTheMap(new MapDocumentReader(new MemoryStream(Encoding.UTF8.GetBytes(Map))));
            AssertReadsTheMap(new MapDocumentReader(new MemoryStream(Compressed())));
            // Plain XML on a stream that cannot seek back after the format check is refused.
            Assert.Throws<NotSupportedException>(() => new MapDocumentReader(new GZipStream(new MemoryStream(Compressed()), CompressionMode.Decompress)));
        }

        [Fact]
        public void ReadsPlainAndCompressedMapsFromFiles()
        {
            // GetTempFileName creates an empty file, which is overwritten before it is read.
            string plain = Path.GetTempFileName();
            string compressed = Path.GetTempFileName();
            File.WriteAllText(plain, Map);
            File.WriteAllBytes(compressed, Compressed());

            AssertReadsTheMap(new MapDocumentReader(plain));
            AssertReadsTheMap(new MapDocumentReader(compressed));
            File.Delete(plain);
            File.Delete(compressed);
            // The paths no longer exist, so the constructor is expected to open the file at once
            // and throw FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => new MapDocumentReader(plain));
        }
    }
}
