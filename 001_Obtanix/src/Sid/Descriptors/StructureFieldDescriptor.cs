/*
 * Describes one named structure field: its data type, plus optional units, description, minimum
 * and maximum limits, and expression. From a SID Field element, the Name attribute is read first,
 * then any Expression child, then the data type from the first child (using that expression), and
 * last the remaining children. Range limits among those remaining children are parsed against the
 * data type already set. The other constructors set only name, type and units. Equality compares
 * every stored member, while the hash uses only the name.
 */
namespace Obtanix.Sid.Descriptors
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Xml;

    [Serializable]
    public class StructureFieldDescriptor
    {
        public StructureFieldDescriptor(XmlNode fieldNode, string schemaVersion, IDictionary enumerationDescriptors)
        {
            ParseAttributes(fieldNode);
            ParseSubElements(fieldNode, schemaVersion, enumerationDescriptors);
        }
        /// <summary>
        /// On this path the range limits, description and expression stay null.
        /// </summary>
        public StructureFieldDescriptor(string name, IDataTypeDescriptor dataTypeDescriptor, string units = null)
        {
            _name = name;
            _dataTypeDescriptor = dataTypeDescriptor;
            _units = units;
        }

        public StructureFieldDescriptor(BitFieldDescriptor bitFieldDescriptor) : this(bitFieldDescriptor.Name, bitFieldDescriptor.DataTypeDescriptor, bitFieldDescriptor.Units)
        {
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }
        public IDataTypeDescriptor DataTypeDescriptor
        {
            get
            {
                return _dataTypeDescriptor;
            }
        }
        public string Units
        {
            get
            {
                return _units;
            }
        }
        /// <summary>
        /// Limits can be replaced after construction; they take part in Equals but not in the hash.
        /// </summary>
        public RangeLimitDescriptor Maximum
        {
            get
            {
                return _maximum;
            }
            set
            {
                _maximum = value;
            }
        }

        public RangeLimitDescriptor Minimum
        {
            get
            {
                return _minimum;
            }
            set
            {
                _minimum = value;
            }
        }
        public string Description
        {
            get
            {
                return _description;
            }
        }
        public ExpressionDescriptor ExpressionDescriptor
        {
            get
            {
                return _expressionDescriptor;
            }
        }

        private void ParseAttributes(XmlNode fieldNode)
        {
            foreach (XmlNode attribute in fieldNode.Attributes)
            {
                if (attribute.Name.Equals("Name"))
                {
                    _name = attribute.Value;
                }
                else
                {
                    Trace.WriteLine("Unexpected attribute in Structure Field definition.", "SID Parser");
                }
            }
            if (_name == null)
            {
                string errorMessage = "Missing Name attribute in Field definition in Structure in SID file.";
                Trace.WriteLine(errorMessage, "SID Parser");
                throw new FormatException(errorMessage);
            }
        }

        /// <summary>
        /// The first child is always taken as the data type, so the loop starts at index 1. The
        /// expression is parsed first because the data type parser receives it. A later Units or
        /// Description element replaces an earlier one; if none is present, units stay null.
        /// </summary>
        private void ParseSubElements(XmlNode fieldNode, string schemaVersion, IDictionary enumerationDescriptors)
        {
            ParseExpressionDescriptor(fieldNode);
            ParseDataType(fieldNode.FirstChild, schemaVersion, enumerationDescriptors);
            for (int nodeIndex = 1; nodeIndex < fieldNode.ChildNodes.Count; nodeIndex++)
            {
                if (fieldNode.ChildNodes[nodeIndex].Name.Equals("Minimum"))
                {
                    // Limits are parsed against _dataTypeDescriptor, so they depend on
                    // ParseDataType having run first.
                    _minimum = RangeLimitDescriptor.Parse(fieldNode.ChildNodes[nodeIndex], _name, _dataTypeDescriptor);
                }
                else if (fieldNode.ChildNodes[nodeIndex].Name.Equals("Maximum"))
                {
                    _maximum = RangeLimitDescriptor.Parse(fieldNode.ChildNodes[nodeIndex], _name, _dataTypeDescriptor);
                }
                else if (fieldNode.ChildNodes[nodeIndex].Name.Equals("Units"))
                {
                    _units = fieldNode.ChildNodes[nodeIndex].InnerText;
                }
                else if (fieldNode.ChildNodes[nodeIndex].Name.Equals("Description"))
                {
                    _description = fieldNode.ChildNodes[nodeIndex].InnerText;
                }
                else
                {
                    Trace.WriteLine(string.Format("Unsupported Element ({0}) found in Structure Field ({1}) in SID file.", fieldNode.ChildNodes[nodeIndex].Name, Name), "SID Parser");
                }
            }
        }

        /// <summary>
        /// A fresh parser is made for each field from the schema version and enumerations. A null
        /// result throws XmlException, which StructureDescriptor.Parse also catches and traces.
        /// </summary>
        private void ParseDataType(XmlNode dataTypeNode, string schemaVersion, IDictionary enumerationDescriptors)
        {
            DataTypeParser dataTypeParser = new DataTypeParser(schemaVersion, enumerationDescriptors);
            _dataTypeDescriptor = dataTypeParser.ParseDataType(dataTypeNode, _expressionDescriptor);

            if (_dataTypeDescriptor == null)
            {
                throw new XmlException(string.Format("Missing required data type element in Structure Field ({0}) in SID file.", Name));
            }
        }

        /// <summary>
        /// Scanning starts at index 1, so an Expression that is the first child is not found. If
        /// several are present the last one is kept, and with none the field stays null.
        /// </summary>
        private void ParseExpressionDescriptor(XmlNode fieldNode)
        {
            for (int nodeIndex = 1; nodeIndex < fieldNode.ChildNodes.Count; nodeIndex++)
            {
                if (fieldNode.ChildNodes[nodeIndex].Name.Equals("Expression"))
                {
                    _expressionDescriptor = new ExpressionDescriptor(fieldNode.ChildNodes[nodeIndex]);
                }
            }
        }

        /// <summary>
        /// Compares all seven members with the static object.Equals, so nulls on both sides count
        /// as equal and each reference type uses its own Equals.
        /// </summary>
        public override bool Equals(object other)
        {
            StructureFieldDescriptor otherStructureFieldDescriptor = other as StructureFieldDescriptor;
            if (otherStructureFieldDescriptor == null)
            {
                return false;
            }
            return Equals(_name, otherStructureFieldDescriptor._name) && Equals(_dataTypeDescriptor, otherStructureFieldDescriptor._dataTypeDescriptor) && Equals(_minimum, otherStructureFieldDescriptor._minimum) && Equals(_maximum, otherStructureFieldDescriptor._maximum) && Equals(_units, otherStructureFieldDescriptor._units) && Equals(_description, otherStructureFieldDescriptor._description) && Equals(_expressionDescriptor, otherStructureFieldDescriptor._expressionDescriptor);
        }

        /// <summary>
        /// Equal fields have equal names, so this hash agrees with Equals. The name must be
        /// non-null; the XML path guarantees that, but the direct constructors do not check it.
        /// </summary>
        public override int GetHashCode()
        {
            return _name.GetHashCode();
        }

        /// <summary>
        /// Set from the Name attribute or the constructor argument. StructureDescriptor compares it
        /// to reject duplicate fields.
        /// </summary>
        private string _name;
        private string _description;
        private string _units;
        private RangeLimitDescriptor _minimum;
        private RangeLimitDescriptor _maximum;
        private IDataTypeDescriptor _dataTypeDescriptor;
        private ExpressionDescriptor _expressionDescriptor;
    }
}
