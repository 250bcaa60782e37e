using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Xml;
using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    /// <summary>
    /// A descriptor for an a 8, 16 or 32-bit timer parameter.
    /// </summary>
    [Serializable()]
    public class TimerDescriptor : IBasicDataTypeDescriptor
    {
        #region TimerDescriptor members

        /// <summary>
        /// The only type id this class writes and the only one BuildDescriptor accepts. Keep the
        /// two in step so a written timer can be rebuilt from its id.
        /// </summary>
        private const byte TimerServlinkTypeId = 0x42;

        /// <summary>
        /// Defaults apply when the XML leaves out an attribute. Size 0 gives ByteCount 0 and null
        /// default range limits.
        /// </summary>
        private readonly int _size = 0;
        private readonly float _resSec = 1;

        // Parses a TimerDescriptor definition from control system metadata
        public TimerDescriptor(XmlNode timerNode)
        {
            // timerNode must be an element, because for other node kinds Attributes is null and
            // the loop throws.
            foreach (XmlNode attributeNode in timerNode.Attributes)
            {
                // Names are matched case-sensitively. XmlConvert reads the XML number format
                // whatever the culture, so "0.25" parses and "0,25" throws FormatException.
                if (attributeNode.Name.Equals(@"Size"))
                    _size = XmlConvert.ToInt32(attributeNode.Value);
                else if (attributeNode.Name.Equals(@"Resolution"))
                    _resSec = XmlConvert.ToSingle(attributeNode.Value);
                else
                    Trace.WriteLine(@"Unexpected attribute in Timer definition.", @"SID Parser");
            }
        }

        /// <summary>
        /// Initializes a new instance of the Obtanix.Sid.Descriptors.TimerDescriptor class
        /// </summary>
        /// <param name="size">The size of this timer in bits. This must be 8, 16 or 32</param>
        /// <param name="resolutionSeconds">The resolution of this timer, in seconds.</param>
        public TimerDescriptor(int size, float resolutionSeconds)
        {
            // Size is stored unchecked. A size other than 8, 16 or 32 makes both default range
            // limits null.
            _size = size;
            _resSec = resolutionSeconds;
        }

        /// <summary>
        /// Gets the size of this timer in bits
        /// </summary>
        public int Size
        {
            get { return _size; }
        }

        /// <summary>
        /// Gets the number of bytes needed to transmit this data
        /// </summary>
        public int ByteCount
        {
            // Integer division, so 32 bits gives 4 bytes and a size that is not a multiple of 8
            // rounds down, for example 12 gives 1.
            get { return Size / 8; }
        }

        /// <summary>
        /// Gets the resolution of this timer in seconds
        /// </summary>
        public Single Resolution
        {
            get { return _resSec; }
        }

        #endregion

        #region IDataTypeDescriptor Members

        ///<summary>
        ///Returns default minimum.
        ///</summary>			
        public RangeLimitDescriptor DefaultMinimumRangeLimit()
        {
            // Timers are unsigned, so the minimum is 0 for every supported size.
            switch (_size)
            {
                case 8:
                    return new RangeLimitDescriptor(true, new TextValue(Byte.MinValue.ToString()));
                case 16:
                    return new RangeLimitDescriptor(true, new TextValue(UInt16.MinValue.ToString()));
                case 32:
                    return new RangeLimitDescriptor(true, new TextValue(UInt32.MinValue.ToString()));
                default:
                    return null;
            }
        }

        ///<summary>
        ///Returns default maximum.        
        ///</summary>			
        public RangeLimitDescriptor DefaultMaximumRangeLimit()
        {
            // For example, 8 bits gives "255", 16 gives "65535" and 32 gives "4294967295".
            switch (_size)
            {
                case 8:
                    return new RangeLimitDescriptor(true, new TextValue(Byte.MaxValue.ToString()));
                case 16:
                    return new RangeLimitDescriptor(true, new TextValue(UInt16.MaxValue.ToString()));
                case 32:
                    return new RangeLimitDescriptor(true, new TextValue(UInt32.MaxValue.ToString()));
                default:
                    return null;
            }
        }

        ///<summary>
        ///Determines whether a value is valid for the type.
        ///</summary>
        ///<returns>
        ///Whether or not the value is valid.
        ///</returns>
        ///<param name="inputValue">The value to test.</param>
        public bool CanParse(TextValue inputValue)
        {
            // The value's own culture supplies the plus sign, and it is escaped because "+" is a
            // regex quantifier. "+007" matches, while "-1", "1.5", "" and padded text do not. Only
            // the form is checked, not the range.
            string patternString =
                @"^" + Regex.Escape(inputValue.CultureInfo.NumberFormat.PositiveSign) + @"?" +   // optional leading plus sign
                @"\d+$";            // any integer (including leading zeros)

            return Regex.IsMatch(inputValue.AsString(), patternString);
        }

        ///<summary>
        ///Determines whether a value is a valid partial value for the type.
        ///</summary>
        ///<returns>
        ///Whether or not the value is valid.
        ///</returns>
        ///<param name="inputValue">The value to test.</param>												
        public bool IsPartialInputValid(TextValue inputValue)
        {
            Debug.Fail(@"Not Implemented");
            throw new NotImplementedException();
        }

        //format the sid value for use in interfaces
        public string Format(TextValue value, string numberFormat, IFormatProvider provider)
        {
            Debug.Fail(@"Not Implemented");
            throw new NotImplementedException();
        }

        ///<summary>
        ///Is the range constrained from the default limits.
        ///</summary>
        ///<param name="minimum">The constrained range min.</param>
        ///<param name="maximum">The constrained range max.</param>
        ///<returns>
        ///True if the passed in min and max are different from the 
        /// default min and max; False otherwise.
        ///</returns>	
        public bool IsRangeConstrained(RangeLimitDescriptor minimum, RangeLimitDescriptor maximum)
        {
            // Needs a supported size, because otherwise the default limit is null and calling
            // Equals on it throws.
            return !(DefaultMinimumRangeLimit().Equals(minimum) &&
                     DefaultMaximumRangeLimit().Equals(maximum));
        }

        ///<summary>
        ///Serializes a timer value to a server link output stream.
        ///</summary>
        ///<param name="value">The value to serialize.</param>
        ///<param name="dataStream">The output stream in which to serialize the value.</param>		
        public void WriteValueToStream(TextValue value, DataStream dataStream)
        {
            // Writer and reader must use the same resolution so a value read back matches the
            // value written.
            dataStream.WriteTimer(value.AsTimeSpan(), _resSec);
        }

        ///<summary>
        ///Parses a timer value from a server link input stream.
        ///</summary>        		
        /// <param name="dataStream">The input stream from which to serialize the value.</param>
        public TextValue ReadValueFromStream(DataStream dataStream)
        {
            return TextValue.FromSpaceDelimited(dataStream.ReadTimer(_resSec).ToString());
        }

        /// <summary>
        /// Writes the servlink type id to the SID stream, so the SID knows what timer size to expect.
        /// </summary>
        public void WriteServlinkTypeIdToStream(DataStream dataStream)
        {
            dataStream.WriteUInt8(TimerServlinkTypeId);
        }

        public int Compare(TextValue value1, TextValue value2)
        {
            Debug.Fail(@"Not Implemented");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Formats the specified value as string using the specified culture information
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="cultureInfo">The culture in which the value should be parsed.</param>
        /// <returns>The value formatted as a string</returns>
        public string FormatValue(object value, System.Globalization.CultureInfo cultureInfo)
        {
            Debug.Fail(@"Not Implemented");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a timer value from the specified string.
        /// </summary>
        /// <param name="value">The string representation of the value.</param>
        /// <returns>A timer value.</returns>
        public TextValue CreateValue(string value)
        {
            // Only the form is checked, so a value above DefaultMaximumRangeLimit is still
            // accepted.
            var newValue = new TextValue(value);

            if (!CanParse(newValue))
                throw new ArgumentException(@"Invalid value");

            return newValue;
        }

        #endregion

        #region IMetaData Members
        ///<summary>
        ///Whether the given parameter supports searching for text string.
        ///</summary>
        ///<remarks>Timers do not support searching.</remarks>
        public bool SupportsTextSearch
        {
            get { return false; }
        }
        #endregion

        #region IBasicDataTypeDescriptor Members
        ///<summary>
        ///Converts the value from an object of type TextValue to IConvertible
        ///</summary>
        ///<param name="value">The value to convert from.</param>		
        ///<remarks>This conversion is always valid.</remarks>
        public IConvertible ConvertToPrimitive(TextValue value)
        {
            // The primitive is the duration in seconds as a double, for example one and a half
            // minutes gives 90.0.
            return value.AsTimeSpan().TotalSeconds;
        }

        #endregion

        /// <summary>
        /// Any other id returns null. A matching id always gives a 32-bit timer with resolution
        /// 250, whatever the size of the descriptor that wrote it.
        /// </summary>
        public static IDataTypeDescriptor BuildDescriptor(byte servlinkTypeId)
        {
            if (servlinkTypeId == TimerServlinkTypeId)
                return new TimerDescriptor(32, 250f);

            return null;
        }
        
    }
}
