/*
 * Models a SID parameter and compares two descriptors of it. ParameterDescriptor keeps every
 * setting in read-only fields set once, by the constructor or by the deserialization constructor,
 * and wraps the name in a ParameterName. Its custom serialization writes each field under its own
 * key, and the deserialization constructor reads them back under the same keys. Compare checks the
 * settings in a fixed order, collects one ParameterDifferenceType per kind of difference, and
 * hands the whole list to an ISidDifferencesCallback in a single call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    /// <summary>
    /// How the parameters of a SID file are reached on the control.
    /// </summary>
    [Serializable]
    public class CommunicationProperties
    {
    }

    /// <summary>
    /// ReadWrite is the first member and so the default value of an AccessType field.
    /// </summary>
    public enum AccessType
    {
        ReadWrite,
        ReadOnly
    }

    /// <summary>
    /// What differs between two descriptors of one parameter.
    /// </summary>
    public enum ParameterDifferenceType
    {
        DataType,
        Access,
        Hidden,
        InitialValue,
        Limits,
        Expression,
        Units,
        Description
    }

    /// <summary>
    /// Implemented by the caller of a SID comparison to hear of each changed parameter.
    /// </summary>
    public interface ISidDifferencesCallback
    {
        /// <summary>
        /// The list holds the differences in the order Compare checks them, each kind at most once.
        /// </summary>
        void ParameterChanged(ParameterDescriptor parameterDescriptor, ParameterDescriptor otherDescriptor, List<ParameterDifferenceType> differences);
    }

    /// <summary>
    /// One parameter of a SID file: its name, data type, access, initial value, limits and texts.
    /// </summary>
    [Serializable]
    public class ParameterDescriptor : ISerializable
    {
        /// <summary>
        /// None of these fields changes after construction; _handle, _address, _category and
        /// _revision are stored and serialized but not used by Compare.
        /// </summary>
        private readonly ParameterName _name;
        private readonly CommunicationProperties _communicationProperties;
        private readonly string _category;
        private readonly AccessType _access;
        private readonly bool _isHidden;
        private readonly IDataTypeDescriptor _dataTypeDescriptor;
        private readonly int _handle;
        private readonly int _address;
        private readonly TextValue _initialValue;
        private readonly RangeLimitDescriptor _minimum;
        private readonly RangeLimitDescriptor _maximum;
        private readonly ExpressionDescriptor _expressionDescriptor;
        private readonly string _units;
        private readonly string _description;
        private readonly int _revision;

        /// <summary>
        /// Arguments are stored without checks; a null limit, initial value or expression is kept
        /// as null, and Compare treats two nulls as equal.
        /// </summary>
        public ParameterDescriptor(
            string name,
            CommunicationProperties communicationProperties,
            string category,
            AccessType access,
            bool isHidden,
            IDataTypeDescriptor dataTypeDescriptor,
            int handle,
            int address,
            TextValue initialValue,
            RangeLimitDescriptor minimum,
            RangeLimitDescriptor maximum,
            ExpressionDescriptor expressionDescriptor,
            string units,
            string description,
            int revision)
        {
            // The name is wrapped so that two descriptors' names compare by their text through
            // ParameterName.Equals.
            _name = new ParameterName(name);
            _communicationProperties = communicationProperties;
            _category = category;
            _access = access;
            _isHidden = isHidden;
            _dataTypeDescriptor = dataTypeDescriptor;
            _handle = handle;
            _address = address;
            _initialValue = initialValue;
            _minimum = minimum;
            _maximum = maximum;
            _expressionDescriptor = expressionDescriptor;
            _units = units;
            _description = description;
            _revision = revision;
        }

        //  constructor used in deserializing
        protected ParameterDescriptor(SerializationInfo info, StreamingContext context)
        {
            // These keys must match the ones written in GetObjectData.
            _name = (ParameterName)info.GetValue("_name", typeof(ParameterName));
            // Each field is read under the key GetObjectData wrote it with; a key absent from the
            // serialized data makes GetValue throw SerializationException.
            _communicationProperties = (CommunicationProperties)info.GetValue("_communicationProperties", typeof(CommunicationProperties));
            _category = info.GetString("_category");
            _access = (AccessType)info.GetValue("_access", typeof(AccessType));
            _isHidden = info.GetBoolean("_isHidden");
            // The data type descriptor is read back as whatever concrete type was written, so that
            // type must itself be serializable; the descriptor classes shown here carry
            // [Serializable].
            _dataTypeDescriptor = (IDataTypeDescriptor)info.GetValue("_dataTypeDescriptor", typeof(IDataTypeDescriptor));
            _handle = info.GetInt32("_handle");
            _address = info.GetInt32("_address");
            _initialValue = (TextValue)info.GetValue("_initialValue", typeof(TextValue));
            _minimum = (RangeLimitDescriptor)info.GetValue("_minimum", typeof(RangeLimitDescriptor));
            _maximum = (RangeLimitDescriptor)info.GetValue("_maximum", typeof(RangeLimitDescriptor));
            _expressionDescriptor = (ExpressionDescriptor)info.GetValue("_expressionDescriptor", typeof(ExpressionDescriptor));
            _units = info.GetString("_units");
            _description = info.GetString("_description");
            _revision = info.GetInt32("_revision");
        }

        // method used to serialize the object
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The method is virtual, so a derived class can add its own values; the keys here are
            // the ones the protected constructor reads.
            info.AddValue("_name", _name);
            info.AddValue("_communicationProperties", _communicationProperties);
            info.AddValue("_category", _category);
            info.AddValue("_access", _access);
            info.AddValue("_isHidden", _isHidden);
            info.AddValue("_dataTypeDescriptor", _dataTypeDescriptor);
            info.AddValue("_handle", _handle);
            info.AddValue("_address", _address);
            info.AddValue("_initialValue", _initialValue);
            info.AddValue("_minimum", _minimum);
            info.AddValue("_maximum", _maximum);
            info.AddValue("_expressionDescriptor", _expressionDescriptor);
            info.AddValue("_units", _units);
            info.AddValue("_description", _description);
            info.AddValue("_revision", _revision);
        }

        public ParameterName Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Reports, in one call, everything that differs between this descriptor and the other;
        /// nothing when they match.
        /// </summary>
        public virtual void Compare(ParameterDescriptor otherDescriptor, ISidDifferencesCallback sidDifferencesCallback)
        {
            // A null otherDescriptor throws NullReferenceException at the first check, before any
            // callback.
            List<ParameterDifferenceType> differences = new List<ParameterDifferenceType>();
            // The static object.Equals counts two nulls as equal and otherwise calls the first
            // object's Equals, so each setting is compared by its own type's Equals, for example
            // TextValue's element-by-element check.
            if (!Equals(_dataTypeDescriptor, otherDescriptor._dataTypeDescriptor))
            {
                differences.Add(ParameterDifferenceType.DataType);
            }
            if (_access != otherDescriptor._access)
            {
                differences.Add(ParameterDifferenceType.Access);
            }
            if (_isHidden != otherDescriptor._isHidden)
            {
                differences.Add(ParameterDifferenceType.Hidden);
            }
            // TextValue.Equals compares only the text elements and ignores the culture, so the
            // same elements read under two cultures still match.
            if (!Equals(_initialValue, otherDescriptor._initialValue))
            {
                differences.Add(ParameterDifferenceType.InitialValue);
            }
            // Minimum and maximum share one entry: if only the maximum differs, or both do, Limits
            // is added once.
            if (!Equals(_minimum, otherDescriptor._minimum) || !Equals(_maximum, otherDescriptor._maximum))
            {
                differences.Add(ParameterDifferenceType.Limits);
            }
            if (!Equals(_expressionDescriptor, otherDescriptor._expressionDescriptor))
            {
                differences.Add(ParameterDifferenceType.Expression);
            }
            // Units and description are compared as strings, ordinally, so null and an empty
            // string count as different.
            if (!Equals(_units, otherDescriptor._units))
            {
                differences.Add(ParameterDifferenceType.Units);
            }
            if (!Equals(_description, otherDescriptor._description))
            {
                differences.Add(ParameterDifferenceType.Description);
            }
            if (differences.Count > 0)
            {
                sidDifferencesCallback.ParameterChanged(this, otherDescriptor, differences);
            }
        }
    }
}
