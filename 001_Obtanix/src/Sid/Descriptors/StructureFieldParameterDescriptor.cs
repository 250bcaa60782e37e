/*
 * Represents one field of a structure parameter as a separate parameter. Its name is the base
 * parameter's escaped name, a dot and the field name. Its data type, limits, expression, units and
 * description come from the StructureFieldDescriptor, with the remaining base arguments fixed at
 * null or zero. It also keeps the base parameter's name and the field's position, which are
 * serialized along with the base state. Compare uses them to report a field that keeps its name
 * but moves position.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    [System.Serializable()]
    public class StructureFieldParameterDescriptor : ParameterDescriptor, ISerializable
    {
        private ParameterName _baseParameterName;
        private int _fieldIndex;

        public StructureFieldParameterDescriptor(
            CommunicationProperties communicationProperties,
            AccessType access,
            bool isHidden,
            TextValue initialValue,
            StructureFieldDescriptor field,
            ParameterName baseParameterName,
            int index
            ) : base(
                baseParameterName.EscapedName + "." + field.Name,
                communicationProperties,
                null,
                access,
                isHidden,
                field.DataTypeDescriptor,
                0,
                0,
                initialValue,
                field.Minimum,
                field.Maximum,
                field.ExpressionDescriptor,
                field.Units,
                field.Description,
                0
                )
        {
            _baseParameterName = baseParameterName;
            _fieldIndex = index;
        }

        //  constructor used in deserializing
        protected StructureFieldParameterDescriptor(SerializationInfo info, StreamingContext context)
            : base(info, context)
		{
            // The keys must match the ones written in GetObjectData.
            _baseParameterName = (ParameterName)info.GetValue("_baseParameterName", typeof(ParameterName));
            _fieldIndex = info.GetInt32("_fieldIndex");
		}

        // method used to serialize the object
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
    	{
            // The base state is stored first under the base class's own keys, and the two keys
            // added below must not clash with them.
            base.GetObjectData(info, context);
	        info.AddValue("_baseParameterName", _baseParameterName);
            info.AddValue( "_fieldIndex", _fieldIndex );
		}

        public int Index
        {
            get { return _fieldIndex; }
        }


        public override void Compare(ParameterDescriptor otherDescriptor, ISidDifferencesCallback sidDifferencesCallback)
        {
            // Callers must pass a StructureFieldParameterDescriptor. For any other type the cast
            // yields null and reading otherField.Name fails.
            StructureFieldParameterDescriptor otherField = otherDescriptor as StructureFieldParameterDescriptor;

            // Fields with different names are not compared here and produce no callback.
            if (object.Equals(Name, otherField.Name))
            {
                if (Index != otherField.Index) 
                {
                    // A field found at a different index is reported as a data-type change. The
                    // base comparison still runs afterwards and can report further differences.
                    sidDifferencesCallback.ParameterChanged(this, otherField, new List<ParameterDifferenceType>() { ParameterDifferenceType.DataType });
                }

                base.Compare(otherDescriptor, sidDifferencesCallback);
            }
        }

        public ParameterName BaseParameterName
        {
            get
            {
                return _baseParameterName;
            }
        }

        /// <summary>
        /// Fixed at true for every structure field.
        /// </summary>
        public bool IsDerived => true;
    }
}
