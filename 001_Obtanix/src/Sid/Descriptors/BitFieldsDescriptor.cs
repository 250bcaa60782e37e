/*
 * Describes a value whose bits hold several named fields, each with its own data type and units.
 * BitFieldsDescriptor forwards ByteCount, CanParse, reading and writing to the storage descriptor
 * it is given, so a value is handled as one whole stored value; the BitFieldDescriptor array is
 * kept only for callers to inspect.
 */
using System;

using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    /// <summary>
    /// One named bit field of a bit-fields value.
    /// </summary>
    [Serializable]
    public class BitFieldDescriptor
    {
        public BitFieldDescriptor(string name, IDataTypeDescriptor dataTypeDescriptor, string units)
        {
            Name = name;
            DataTypeDescriptor = dataTypeDescriptor;
            Units = units;
        }

        public string Name { get; }
        public IDataTypeDescriptor DataTypeDescriptor { get; }
        public string Units { get; }
    }

    /// <summary>
    /// Bit fields packed into one value. The value itself is read, written and checked by the data
    /// type that stores it.
    /// </summary>
    [Serializable]
    public class BitFieldsDescriptor : IDataTypeDescriptor
    {
        /// <summary>
        /// Every member but GetFields calls this descriptor, so a null one fails on first use.
        /// </summary>
        private readonly IDataTypeDescriptor _storageDescriptor;
        private readonly BitFieldDescriptor[] _fields;

        public BitFieldsDescriptor(IDataTypeDescriptor storageDescriptor, BitFieldDescriptor[] fields)
        {
            _storageDescriptor = storageDescriptor;
            _fields = fields;
        }

        /// <summary>
        /// Clone gives a new array, so a caller can reorder or replace entries without changing
        /// this descriptor, though the field objects themselves are shared.
        /// </summary>
        public BitFieldDescriptor[] GetFields()
        {
            return (BitFieldDescriptor[])_fields.Clone();
        }

        public int ByteCount
        {
            get { return _storageDescriptor.ByteCount; }
        }

        public bool CanParse(TextValue inputValue)
        {
            return _storageDescriptor.CanParse(inputValue);
        }

        public void WriteValueToStream(TextValue value, DataStream dataStream)
        {
            _storageDescriptor.WriteValueToStream(value, dataStream);
        }

        public TextValue ReadValueFromStream(DataStream dataStream)
        {
            return _storageDescriptor.ReadValueFromStream(dataStream);
        }
    }
}
