using System;
using System.Globalization;
using System.Xml;

using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    /// <summary>
    /// A minimum or maximum limit of a parameter's value.
    /// </summary>
    [Serializable]
    public class RangeLimitDescriptor
    {
        private readonly bool _isInclusive;
        private readonly TextValue _value;

        public RangeLimitDescriptor(bool isInclusive, TextValue value)
        {
            _isInclusive = isInclusive;
            _value = value;
        }

        /// <summary>
        /// Reads a Minimum or Maximum element, whose text must be a value of the data type.
        /// </summary>
        public static RangeLimitDescriptor Parse(XmlNode limitNode, string parameterName, IDataTypeDescriptor dataTypeDescriptor)
        {
            TextValue value = new TextValue(new[] { limitNode.InnerText }, CultureInfo.InvariantCulture);
            if (!dataTypeDescriptor.CanParse(value))
            {
                throw new FormatException(string.Format("Invalid {0} ({1}) for parameter ({2}) in SID file.", limitNode.Name, limitNode.InnerText, parameterName));
            }
            return new RangeLimitDescriptor(true, value);
        }

        public override bool Equals(object obj)
        {
            RangeLimitDescriptor other = obj as RangeLimitDescriptor;
            return other != null && _isInclusive == other._isInclusive && Equals(_value, other._value);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode() ^ _isInclusive.GetHashCode();
        }
    }
}
