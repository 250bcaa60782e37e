/*
 * Turns one data item XML element into a ParameterDescriptor stored in a shared table keyed by the
 * item's name. The constructor only keeps its arguments; ParseDataItem does the work, reading the
 * element as a structure field and copying its type, limits, expression, units and description
 * into a read-write, visible parameter.
 */
using System.Collections;
using System.Xml;

namespace Obtanix.Sid.Descriptors
{
    /// <summary>
    /// Reads one data item element into a ParameterDescriptor and adds it to the data items under
    /// its name. The item is laid out as a structure's Field is.
    /// </summary>
    public class DataItemParser
    {
        private readonly string _schemaVersion;
        private readonly XmlNode _dataItemNode;
        private readonly CommunicationProperties _communicationProperties;
        private readonly Hashtable _dataItems;
        private readonly IDictionary _enumerationDescriptors;

        public DataItemParser(string schemaVersion, XmlNode dataItemNode, CommunicationProperties communicationProperties, Hashtable dataItems, IDictionary enumerationDescriptors)
        {
            _schemaVersion = schemaVersion;
            _dataItemNode = dataItemNode;
            _communicationProperties = communicationProperties;
            _dataItems = dataItems;
            _enumerationDescriptors = enumerationDescriptors;
        }

        public void ParseDataItem()
        {
            // The null-conditional also rejects a node with no attribute collection, such as a
            // text node.
            if (_dataItemNode.Attributes?["Name"] == null)
            {
                throw new XmlException(string.Format("Missing Name attribute in data item ({0}) in SID file.", _dataItemNode.Name));
            }
            StructureFieldDescriptor item = new StructureFieldDescriptor(_dataItemNode, _schemaVersion, _enumerationDescriptors);
            // Handle, address and revision are 0, category and initial value null; Hashtable.Add
            // throws ArgumentException when the name is already a key, so a repeated name stops
            // parsing.
            _dataItems.Add(item.Name, new ParameterDescriptor(item.Name, _communicationProperties, null, AccessType.ReadWrite, false,
                item.DataTypeDescriptor, 0, 0, null, item.Minimum, item.Maximum, item.ExpressionDescriptor, item.Units, item.Description, 0));
        }
    }
}
