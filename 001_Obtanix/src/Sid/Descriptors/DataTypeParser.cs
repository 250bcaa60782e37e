using System.Collections;
using System.Xml;

namespace Obtanix.Sid.Descriptors
{
    /// <summary>
    /// Builds the data type descriptor of a data type element.
    /// </summary>
    public class DataTypeParser
    {
        private readonly IDictionary _enumerationDescriptors;

        public DataTypeParser(string schemaVersion, IDictionary enumerationDescriptors)
        {
            _enumerationDescriptors = enumerationDescriptors;
        }

        /// <summary>
        /// Gives null for an element that is no known data type, and for an EnumeratedInteger whose
        /// enumeration is not known.
        /// </summary>
        public IDataTypeDescriptor ParseDataType(XmlNode dataTypeNode, ExpressionDescriptor expressionDescriptor)
        {
            switch (dataTypeNode?.Name)
            {
                case "String":
                    return new StringDescriptor(dataTypeNode);
                case "Timer":
                    return new TimerDescriptor(dataTypeNode);
                case "EnumeratedInteger":
                    string enumerationName = dataTypeNode.Attributes["Enumeration"]?.Value;
                    EnumerationDescriptor enumeration = enumerationName == null ? null : _enumerationDescriptors?[enumerationName] as EnumerationDescriptor;
                    return enumeration == null ? null : new EnumeratedIntegerDescriptor(enumeration);
                default:
                    return null;
            }
        }
    }
}
