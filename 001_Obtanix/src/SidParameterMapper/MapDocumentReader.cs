using System;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using Obtanix.Utility;

namespace Obtanix.SidParameterMapper
{
    /// <summary>
    /// Wrapper for an XmlTextReader</summary>
    public class MapDocumentReader
    {
        private System.Xml.XmlTextReader _xmlRead;
        /// <summary>
        /// Only the path constructor sets this, so it stays empty for a reader built from a stream.
        /// </summary>
        private string _mapDirectory = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapDocumentReader"/> class.
        /// </summary>
        /// <param name="inStream">The MAP stream.</param>
        public MapDocumentReader(Stream inStream)
        {
            InitializeXMLReader(inStream);
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="MapDocumentReader"/> class.
        ///</summary>
        ///<param name="mapFilePath">Path and name of the map file.</param>
        public MapDocumentReader(string mapFilePath)
        {
            _mapDirectory = Path.GetDirectoryName(mapFilePath);

            Stream inStream = null;
            try
            {
                inStream = new FileStream(mapFilePath, FileMode.Open, FileAccess.Read);
                InitializeXMLReader(inStream);
            }
            catch (Exception reason)
            {
                // The file is closed only if it was opened before the failure. On success the
                // reader owns the stream until Dispose.
                if (inStream != null)
                {
                    inStream.Close();
                }
                throw reason;
            }
        }

        /// <summary>
        /// Closes file the XmlTextReader is encapsulating and releases all resources.
        /// </summary>
        public void Dispose()
        {
            _xmlRead.Close();
        }

        /// <summary>
        /// Gets the XmlTextReader encapsulated by this MapDocumentReader.
        /// </summary>
        public System.Xml.XmlTextReader XmlRead
        {
            get { return _xmlRead; }
        }

        /// <summary>
        /// Initializes the XML reader.
        /// </summary>
        /// <param name="inStream">The MAP stream.</param>
        private void InitializeXMLReader(Stream inStream)
        {
            try
            {
                Stream decompressedStream = GetMapStream(inStream);
                _xmlRead = new System.Xml.XmlTextReader(decompressedStream);
                // A null resolver means DTDs and external entities named in the map are not
                // fetched.
                _xmlRead.XmlResolver = null;
                // Whitespace-only nodes are skipped, so callers see content nodes only.
                _xmlRead.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
            }
            catch (Exception exception)
            {
                // Failures are traced, then thrown on to the constructor's caller.
                Trace.WriteLine("Error initializing MAP document. " + exception.Message);
                throw;
            }
        }

        /// <summary>
        /// Gets the map stream.
        /// </summary>
        /// <param name="inStream">The input stream.</param>
        /// <returns>If the input stream is in MAP format, a decompressing gzip
        /// stream is returned.  Otherwise the stream is taken to be uncompressed
        /// XML and the original input stream is returned.</returns>
        private Stream GetMapStream(Stream inStream)
        {
            GZipStream gZipStream = null;
            FormattedStream formattedStream = null;
            try
            {
                formattedStream = new FormattedStream(inStream);
                // The decompressing stream is built before the format check but is returned only
                // for MAP input.
                gZipStream = new GZipStream(formattedStream, CompressionMode.Decompress);

                // if input stream is a MAP stream, return the decompressing stream
                if (formattedStream.FormatType == FormattedStream.FormatTypes.MapType)
                {
                    return gZipStream;
                }

                // data is not MAP format, so assume it is uncompressed XML and return input stream
                inStream.Position = 0;
                // The stream was rewound so XML parsing starts at byte 0 after format detection.
                // This needs a seekable stream, because otherwise setting Position throws
                // NotSupportedException.
                return inStream;
            }
            catch (Exception reason)
            {
                // The GZipStream was created without leaveOpen, so closing it also closes the
                // stream beneath it.
                if (gZipStream != null)
                {
                    gZipStream.Close();
                }
                if (formattedStream != null)
                {
                    formattedStream.Close();
                }
                throw reason;
            }
        }
    }
}
