using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    /// <summary>
    /// A data type of a SID parameter: which values it takes and how they go on a Servlink stream.
    /// </summary>
    public interface IDataTypeDescriptor
    {
        int ByteCount { get; }

        bool CanParse(TextValue inputValue);

        void WriteValueToStream(TextValue value, DataStream dataStream);

        TextValue ReadValueFromStream(DataStream dataStream);
    }

    /// <summary>
    /// A data type whose value is one primitive.
    /// </summary>
    public interface IBasicDataTypeDescriptor : IDataTypeDescriptor
    {
        System.IConvertible ConvertToPrimitive(TextValue value);
    }

    /// <summary>
    /// A data type whose value is made of several elements.
    /// </summary>
    public interface ICompoundDataTypeDescriptor : IDataTypeDescriptor
    {
    }
}
