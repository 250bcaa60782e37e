using System;
using System.Collections.Generic;
using System.Globalization;

using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    /// <summary>
    /// The names of an enumeration and the number of each.
    /// </summary>
    [Serializable]
    public class EnumerationDescriptor
    {
        private readonly Dictionary<string, int> _numbers;

        public EnumerationDescriptor(IDictionary<string, int> numbers)
        {
            _numbers = new Dictionary<string, int>(numbers);
        }

        /// <summary>
        /// The name of the value's number; a value that is no number of the enumeration comes back
        /// as it is.
        /// </summary>
        public string GetName(TextValue value)
        {
            foreach (KeyValuePair<string, int> pair in _numbers)
            {
                if (pair.Value.ToString(CultureInfo.InvariantCulture).Equals(value.AsString()))
                {
                    return pair.Key;
                }
            }
            return value.AsString();
        }

        public bool IsName(string name)
        {
            return _numbers.ContainsKey(name);
        }

        public int GetNumber(string name)
        {
            return _numbers[name];
        }
    }

    /// <summary>
    /// An integer whose values are the names of an enumeration. It is sent as a 32-bit number.
    /// </summary>
    [Serializable]
    public class EnumeratedIntegerDescriptor : IBasicDataTypeDescriptor
    {
        private readonly EnumerationDescriptor _enumeration;

        public EnumeratedIntegerDescriptor(EnumerationDescriptor enumeration)
        {
            _enumeration = enumeration;
        }

        public EnumerationDescriptor Enumeration
        {
            get { return _enumeration; }
        }

        public int ByteCount
        {
            get { return 4; }
        }

        public bool CanParse(TextValue inputValue)
        {
            return _enumeration.IsName(inputValue.AsString());
        }

        public void WriteValueToStream(TextValue value, DataStream dataStream)
        {
            dataStream.WriteUInt32(unchecked((uint)_enumeration.GetNumber(value.AsString())));
        }

        public TextValue ReadValueFromStream(DataStream dataStream)
        {
            int number = unchecked((int)dataStream.ReadUInt32());
            return new TextValue(_enumeration.GetName(new TextValue(number.ToString(CultureInfo.InvariantCulture))));
        }

        public IConvertible ConvertToPrimitive(TextValue value)
        {
            return _enumeration.GetNumber(value.AsString());
        }
    }
}
