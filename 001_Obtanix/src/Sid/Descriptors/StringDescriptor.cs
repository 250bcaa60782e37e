/*
 * Describes a Servlink string type by its encoding, byte capacity and whether a trailing null is
 * stored. It supplies the data-type operations on TextValue values. An instance comes from
 * explicit arguments, from an XML type node (null-terminated, ASCII unless an Encoding attribute
 * says otherwise), or from Servlink type id 80 through BuildDescriptor. IsValid checks that text
 * survives an encode/decode round trip and fits the capacity, counting the preamble and
 * terminator. CanParse, IsPartialInputValid and CreateValue all rely on it. Reads and writes pass
 * the encoding to DataStream, and no range limits apply.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Xml;

using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    [Serializable]
    public class StringDescriptor : IBasicDataTypeDescriptor
    {
        /// <summary>
        /// 128 bytes is 64 unicode characters, max size for a single string variable in Servlink
        /// </summary>
        private const int MaximumByteCount = 128;
        /// <summary>
        /// The same id is written by WriteServlinkTypeIdToStream and recognised by BuildDescriptor.
        /// </summary>
        private const byte StringServlinkTypeId = 80;

        private readonly int _maxSize;
        private readonly bool _nullTerminated;
        /// <summary>
        /// Every constructor replaces this initial value.
        /// </summary>
        private readonly Encoding _encoding = Encoding.ASCII;

        /// <summary>
        /// Constructs StringDescriptor
        /// </summary>
        /// <param name="encoding">encoding for the string</param>
        /// <param name="maxSize">byte size, includes any preample or trailing null</param>
        /// <param name="nullTerminated">Whether or not the desc has trailing null</param>
        public StringDescriptor( Encoding encoding, int maxSize, bool nullTerminated )
        {                    
            _encoding = encoding;
            _maxSize = maxSize;
            _nullTerminated = nullTerminated;
        }

        public StringDescriptor(Encoding encoding, int maxSize) 
            : this(encoding, maxSize, true)
        {
        }

        public StringDescriptor(XmlNode dataTypeNode)
        {
            String encoding = "ASCII";

            foreach( XmlNode node in dataTypeNode.Attributes )
            {
                if( node.Name.Equals("MaximumSize") )
                {
                    // Without a MaximumSize attribute the size stays 0, which makes
                    // HasWriteCapacity false.
                    _maxSize = XmlConvert.ToInt32( node.Value );
                }
                else if( node.Name.Equals("Encoding") )
                {
                    encoding = node.Value;
                }
                else 
                {
                    Trace.WriteLine("Unexpected attribute in String definition.", "SID Parser");
                }
            }

            // The encoding name is resolved through EncodingMap, and "ASCII" is used when no
            // Encoding attribute was seen.
            _encoding = EncodingMap.GetEncoding( encoding );
            // Strings defined in XML always reserve a byte for the terminator.
            _nullTerminated = true;
        }

        #region IBasicDataTypeDescriptor Members

        public int MaxSize 
        {
            get { return _maxSize; }
        }

        public int ByteCount 
        {
            // Reports the full capacity, not the length of any particular value.
            get { return MaxSize; }
        }

        #endregion

        public override bool Equals(Object other)
        {
            StringDescriptor otherDescriptor = other as StringDescriptor;

            // Two descriptors that differ only in null termination are not equal.
            return otherDescriptor != null &&
                otherDescriptor._maxSize.Equals(_maxSize) &&
                otherDescriptor._encoding.Equals(_encoding) &&
                otherDescriptor._nullTerminated.Equals(_nullTerminated);
        }

        public override int GetHashCode()
        {
            // Leaving out _nullTerminated keeps the hash consistent with Equals, because equal
            // objects still produce equal hashes.
            return _encoding.GetHashCode() ^ _maxSize;
        }

        public override string ToString()
        {
            return string.Format("{0} - Encoding: {1}, MaxSize: {2}", base.ToString(), _encoding, _maxSize);
        }

        public string EncodingAsSidString()
        {
            return EncodingMap.GetEncodingString(_encoding);
        }

        public bool IsValid(string value)
        {
            // Characters the encoding cannot represent are replaced during encoding. For example,
            // ASCII turns "é" into "?", so the decoded text differs and the value is rejected.
            bool isStringDecodable = value.Equals(_encoding.GetString(_encoding.GetBytes(value)));          
            return isStringDecodable && EncodableFitsIntoAvailableStorage(value);
        }

        private bool EncodableFitsIntoAvailableStorage(string value)
        {
            string strForStorage = value;
            // The preamble and terminator count toward capacity. With ASCII, null termination and
            // a size of 10, up to 9 characters fit.
            if(_nullTerminated)
                strForStorage += '\0';
            return _encoding.GetPreamble().Length + _encoding.GetByteCount(strForStorage) <= _maxSize;
        }

        #region IDataTypeDescriptor Members

        public string WriteConstraintAsString()
        {
            // UTF-8 uses one to three bytes per character here, so only a range can be given. For
            // example, a 20-byte, null-terminated UTF-8 string with no preamble gives (20/3)-1 = 5
            // up to 20-1 = 19 characters.
            if(_encoding is UTF8Encoding)
            {
                return $"Enter up to {MaxCharCount(3)}..{MaxCharCount(1)} characters.  Limit varies with different characters.";
            }
             
            return $"Enter up to {MaxCharCount(BytesPerCharacter)} characters.";
        }

        public bool HasWriteCapacity
        {
            // A size of zero or below means no value can be written.
            get { return _maxSize > 0; }
        }

        /// <summary>
        /// A null limit means strings have no default minimum or maximum.
        /// </summary>
        public RangeLimitDescriptor DefaultMinimumRangeLimit()
        {
            return null;
        }

        public RangeLimitDescriptor DefaultMaximumRangeLimit()
        {
            return null;
        }

        public bool CanParse(TextValue inputValue)
        {
            return IsValid(inputValue.AsString());
        }

        public bool IsPartialInputValid(TextValue inputValue)
        {
            // Partial input is held to the same test as complete input.
            return IsValid(inputValue.AsString());
        }

        public bool IsRangeConstrained(RangeLimitDescriptor minimum, RangeLimitDescriptor maximum)
        {
            return false;
        }

        public void WriteValueToStream(TextValue value, DataStream dataStream)
        {
            dataStream.WriteString(value.AsString(), _encoding);
        }

        public TextValue ReadValueFromStream(DataStream dataStream)
        {
            return new TextValue(dataStream.ReadString(_encoding));
        }

        public void WriteServlinkTypeIdToStream(DataStream dataStream)
        {
            dataStream.WriteUInt8(StringServlinkTypeId);
        }

        public int Compare(TextValue value1, TextValue value2)
        {
            // string.Compare orders by the current culture, not by ordinal value.
            return string.Compare(value1.AsString(), value2.AsString());
        }

        public TextValue CreateValue(string value)
        {
            TextValue tmp = new TextValue(value);

            // Rejects text that fails the round trip or exceeds the capacity.
            if (!CanParse(tmp))
            {
                throw new ArgumentException("Invalid value");
            }

            return tmp;
        }

        public bool SupportsTextSearch
        {
            get { return true;}
        }

        public IConvertible ConvertToPrimitive(TextValue value)
        {
            return value.AsString();
        }

        private int MaxCharCount(int bytesPerCharacter)
        {
            // Integer division drops any leftover bytes. For example, ASCII with 128 bytes and a
            // terminator gives 128/1-1 = 127. A 2-byte-per-character encoding with a 2-byte
            // preamble and 128 bytes gives 126/2-1 = 62.
            return ((_maxSize - _encoding.GetPreamble().Length) 
                    / bytesPerCharacter) - (_nullTerminated ? 1 : 0);
        }

        private int BytesPerCharacter
        {
            get
            {
                // UTF-8 is handled separately in WriteConstraintAsString before this property is
                // read. In release builds any encoding other than ASCII falls through to 2.
                Debug.Assert(!(_encoding is UTF8Encoding));

                if (_encoding is ASCIIEncoding)
                {
                    return 1;
                }
                    
                Debug.Assert(_encoding is UnicodeEncoding);
                return 2;
            }
        }

        #endregion
        public static IDataTypeDescriptor BuildDescriptor(byte servlinkTypeId)
        {
            // Any other type id returns null, which signals that this descriptor does not handle
            // it.
            return servlinkTypeId == StringServlinkTypeId ? new StringDescriptor(Encoding.ASCII, MaximumByteCount) : null;
        }
    }
}
