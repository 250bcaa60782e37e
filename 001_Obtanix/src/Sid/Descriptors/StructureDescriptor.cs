/*
 * Describes a structure data type as an ordered list of field descriptors and handles its values,
 * which are TextValue objects with one element per field. A descriptor is built either from a SID
 * Structure XML element, with attributes read before the Field children, or directly from field
 * descriptors or bare field types. Validation, parsing, stream reads and writes, size and
 * primitive conversion all walk the fields in list order and pass each element to that field's own
 * descriptor. That list order is therefore also the order of the values on the stream.
 * LogicalFields gives a flattened view in which each bit-field group is split into its individual
 * bit fields.
 */
namespace Obtanix.Sid.Descriptors
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using Obtanix.Utility;

    [Serializable]
    public class StructureDescriptor : ICompoundDataTypeDescriptor, IEquatable<StructureDescriptor>
    {
        // Do not alter this value. This the value used by Servlinks to identify a structure data item.
        private const byte ServlinkTypeIdentifier = 68; //Structure

        /// <summary>
        /// Builds a descriptor from the XML and registers it under its escaped name. Any failure is
        /// only traced, so a bad or duplicate structure is left out and the first one with that
        /// name stays. Failures include a FormatException from parsing and the ArgumentException
        /// that Dictionary.Add throws for a name already registered.
        /// </summary>
        public static void Parse(XmlNode structureNode, string schemaVersion, Dictionary<string, StructureDescriptor> structureDescriptors, IDictionary enumerationDescriptors, string namePrefix)
        {
            try
            {
                StructureDescriptor structureDescriptor = new StructureDescriptor(structureNode, schemaVersion, namePrefix, enumerationDescriptors);
                structureDescriptors.Add(structureDescriptor.Name.EscapedName, structureDescriptor);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(@"Invalid StructureDescriptor: " + exception.Message);
            }
        }

        /// <summary>
        /// The list must exist before the child elements are parsed, because fields are appended to
        /// it. Attributes are parsed first so that Name is already set for the messages raised
        /// while reading fields.
        /// </summary>
        public StructureDescriptor(XmlNode structureNode, string schemaVersion, string namePrefix, IDictionary enumerationDescriptors)
        {
            _fields = new List<StructureFieldDescriptor>();
            ParseStructureAttributes(structureNode, namePrefix);
            ParseStructureChildElements(structureNode, schemaVersion, enumerationDescriptors);
        }

        public StructureDescriptor(ParameterName name, StructureFieldDescriptor[] fields)
        {
            Name = name;
            // The list is built from the array's elements, so later changes to the caller's array
            // do not reach this descriptor.
            _fields = new List<StructureFieldDescriptor>(fields); 
        }

        /// <summary>
        /// Builds an anonymous structure: Name stays null, and each type becomes a field with an
        /// empty name and empty units, in array order.
        /// </summary>
        public StructureDescriptor(IDataTypeDescriptor[] fieldTypes) : this(null, Array.ConvertAll(fieldTypes, fieldType => new StructureFieldDescriptor(string.Empty, fieldType, string.Empty)))
        {
        }

        public ParameterName Name
        {
            get;
            private set;
        }

        public IList<StructureFieldDescriptor> Fields
        {
            get
            {
                return _fields;
            }
        }

        /// <summary>
        /// Builds a new list on each call. A field whose type is BitFieldsDescriptor is replaced by
        /// one entry per bit field, so fields A, a two-bit group and B give four entries. Indexes
        /// here therefore do not line up with Fields or with value elements.
        /// </summary>
        public IList<StructureFieldDescriptor> LogicalFields
        {
            get
            {
                List<StructureFieldDescriptor> structureFields = new List<StructureFieldDescriptor>();
                foreach (StructureFieldDescriptor structureField in _fields)
                {
                    if (structureField.DataTypeDescriptor is BitFieldsDescriptor)
                    {
                        AddBitFields(((BitFieldsDescriptor)structureField.DataTypeDescriptor).GetFields(), structureFields);
                    }
                    else
                    {
                        structureFields.Add(structureField);
                    }
                }
                return structureFields;
            }
        }

        /// <summary>
        /// Each copy keeps only the bit field's name, type and units.
        /// </summary>
        private void AddBitFields(BitFieldDescriptor[] bitFields, List<StructureFieldDescriptor> structureFields)
        {
            foreach (BitFieldDescriptor bitField in bitFields)
            {
                structureFields.Add(new StructureFieldDescriptor(bitField));
            }
        }

        /// <summary>
        /// Splits on single spaces, so consecutive spaces yield empty members that still count.
        /// With three fields, "1 RED 3" passes the count check, while "1  RED 3" gives four members
        /// and throws. Each member is normalized before the field's CanParse check, and the
        /// normalized strings form the result.
        /// </summary>
        public TextValue Parse(string initialValue)
        {
            string[] structureMembers = initialValue.Split(' ');
            if (structureMembers.Length != _fields.Count)
            {
                throw new FormatException(string.Format("Incorrect number of values in StructureItem ({0}), InitialValue  in SID file.", Name));
            }
            for (int memberIndex = 0; memberIndex < _fields.Count; memberIndex++)
            {
                IDataTypeDescriptor dataType = _fields[memberIndex].DataTypeDescriptor;
                structureMembers[memberIndex] = OptimizeEnumeratedInitialValue(dataType, structureMembers[memberIndex]);
                TextValue memberValue = new TextValue(structureMembers[memberIndex]);
                if (!dataType.CanParse(memberValue))
                {
                    throw new FormatException(string.Format("Invalid initial value for StructureItem ({0}) in SID file.", Name));
                }
            }
            return new TextValue(structureMembers, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For an enumerated field the member is passed through the enumeration's GetName, so the
        /// stored initial value is whatever name that returns. Values of other types are returned
        /// as given.
        /// </summary>
        private static string OptimizeEnumeratedInitialValue(IDataTypeDescriptor dataType, string initialValue)
        {
            if (!(dataType is EnumeratedIntegerDescriptor))
            {
                return initialValue;
            }
            EnumerationDescriptor enumeration = (dataType as EnumeratedIntegerDescriptor).Enumeration;
            return enumeration.GetName(new TextValue(initialValue));
        }

        /// <summary>
        /// Returns false rather than throwing: the element count must equal the field count, and
        /// element i must be accepted by field i's descriptor.
        /// </summary>
        public bool CanParse(TextValue inputValue)
        {
            if (inputValue.ElementCount != _fields.Count)
            {
                return false;
            }
            for (int i = 0; i < _fields.Count; i++)
            {
                if (!_fields[i].DataTypeDescriptor.CanParse(inputValue[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fields are written back to back in list order, with no count or separators. A count
        /// mismatch throws before anything is written.
        /// </summary>
        public void WriteValueToStream(TextValue value, DataStream dataStream)
        {
            if (value.ElementCount != _fields.Count)
            {
                throw new ArgumentException("invalid value");
            }
            for (int fieldIndex = 0; fieldIndex < value.ElementCount; fieldIndex++)
            {
                _fields[fieldIndex].DataTypeDescriptor.WriteValueToStream(value[fieldIndex], dataStream);
            }
        }

        /// <summary>
        /// Reads one value per field in the same order WriteValueToStream writes them, so the two
        /// match only while the field list is unchanged.
        /// </summary>
        public TextValue ReadValueFromStream(DataStream dataStream)
        {
            List<TextValue> fieldValues = new List<TextValue>();
            _fields.ForEach(field => fieldValues.Add(field.DataTypeDescriptor.ReadValueFromStream(dataStream)));
            return new TextValue(fieldValues.ToArray());
        }

        public void WriteServlinkTypeIdToStream(DataStream dataStream)
        {
            dataStream.WriteUInt8(ServlinkTypeIdentifier);
        }

        /// <summary>
        /// Sum of the field sizes; for example, fields of 2 and 4 bytes give 6.
        /// </summary>
        public int ByteCount
        {
            get 
            {
                int size = 0;
                _fields.ForEach(field => size += field.DataTypeDescriptor.ByteCount);
                return size;
            }
        }

        /// <summary>
        /// Takes the same space-delimited input as Parse but skips enumeration normalization.
        /// Invalid input throws ArgumentException instead of FormatException.
        /// </summary>
        public TextValue CreateValue(string value)
        {
            TextValue structureValue = TextValue.FromSpaceDelimited(value);
            if (!CanParse(structureValue))
            {
                throw new ArgumentException(@"Invalid value");
            }
            return structureValue;
        }

        public bool SupportsTextSearch
        {
            get { return true; }
        }

        /// <summary>
        /// Each field's descriptor is cast to IBasicDataTypeDescriptor, so a field whose type does
        /// not implement it makes the call throw InvalidCastException.
        /// </summary>
        public IConvertible[] ConvertToPrimitive(TextValue value)
        {
            if (_fields.Count != value.ElementCount)
            {
                throw new ArgumentException(@"Invalid value.");
            }
            List<IConvertible> primitives = new List<IConvertible>();
            for (int i = 0; i < value.ElementCount; i++)
            {
                primitives.Add(((IBasicDataTypeDescriptor)_fields[i].DataTypeDescriptor).ConvertToPrimitive(value[i]));
            }
            return primitives.ToArray();
        }

        /// <summary>
        /// Two descriptors are equal only when their names match and their fields are equal pair by
        /// pair in the same order, using StructureFieldDescriptor.Equals.
        /// </summary>
        public bool Equals(StructureDescriptor other)
        {
            return other != null && Equals(Name, other.Name) && _fields.SequenceEqual(other._fields);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StructureDescriptor);
        }

        /// <summary>
        /// Equal descriptors share Name and field count, so hashing just those stays consistent
        /// with Equals. A null Name contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            return (Name == null ? 0 : Name.GetHashCode()) ^ _fields.Count;
        }

        /// <summary>
        /// A null structure value yields null instead of throwing.
        /// </summary>
        public TextValue ExtractFieldValue(TextValue value, int fieldIndex)
        {
            return value == null ? null : value[fieldIndex];
        }

        /// <summary>
        /// Returns a new TextValue built from the element array, with the element at fieldIndex
        /// replaced.
        /// </summary>
        public TextValue InsertFieldValue(TextValue value, TextValue fieldValue, int fieldIndex)
        {
            TextValue[] values = value.Elements;
            values[fieldIndex] = fieldValue;
            return new TextValue(values);
        }

        /// <summary>
        /// Each dot in the XML name is doubled before the prefix is added; for example, prefix "X"
        /// and name "A.B" give "XA..B", and the prefix itself is left unchanged. Other attributes
        /// are only traced, and the Name shown in that trace is null if the Name attribute has not
        /// been read yet.
        /// </summary>
        private void ParseStructureAttributes(XmlNode structureNode, string namePrefix)
        {
            foreach (XmlNode attribute in structureNode.Attributes)
            {
                if (attribute.Name.Equals("Name"))
                {
                    Name = new ParameterName(namePrefix + attribute.Value.Replace(".", ".."));
                }
                else
                {
                    Trace.WriteLine(string.Format("Unexpected attribute ({0}) in Structure ({1}) in SID file.", attribute.Name, Name), "SID Parser");
                }
            }
            // A missing name is fatal because the name is the registry key used in Parse.
            if (Name == null)
            {
                string errorMessage = "Missing Name attribute in Structure definition in SID file.";
                Trace.WriteLine(errorMessage, "SID Parser");
                throw new FormatException(errorMessage);
            }
        }

        /// <summary>
        /// Only elements named Field become fields; anything else is traced and skipped. Field
        /// names must be unique within the structure, and a structure with no fields is rejected.
        /// </summary>
        private void ParseStructureChildElements(XmlNode structureNode, string schemaVersion, IDictionary enumerationDescriptors)
        {
            foreach (XmlNode childNode in structureNode.ChildNodes)
            {
                if (!childNode.Name.Equals("Field"))
                {
                    Trace.WriteLine(string.Format("Unsupported element ({0}) in Structure ({1}) in SID file.", childNode.Name, Name), "SID Parser");
                    continue;
                }
                StructureFieldDescriptor newField = new StructureFieldDescriptor(childNode, schemaVersion, enumerationDescriptors);
                // Names are compared with string Equals, so the duplicate check is case-sensitive.
                if (_fields.Exists(field => field.Name.Equals(newField.Name)))
                {
                    throw new FormatException(string.Format("Multiple Fields with same Name ({0}) in Structure ({1}) in SID", newField.Name, Name));
                }
                _fields.Add(newField);
            }
            if (_fields.Count < 1)
            {
                string errorMessage = string.Format("Structure ({0}) must have at least one field defined.", Name);
                Trace.WriteLine(errorMessage, "SID Parser");
                throw new FormatException(errorMessage);
            }
        }

        /// <summary>
        /// This order sets both the element order of values and the byte order on the stream.
        /// </summary>
        private readonly List<StructureFieldDescriptor> _fields;
    }
}
