using System;
using System.Globalization;
using System.Linq;

namespace Obtanix.Utility
{
    /// <summary>
    /// A parameter value as text: one element, or one element per field of a structure. The
    /// culture tells how the text is to be read.
    /// </summary>
    [Serializable]
    public class TextValue
    {
        private readonly string[] _elements;
        private readonly string _cultureName;

        public TextValue(string value) : this(new[] { value }, CultureInfo.CurrentCulture)
        {
        }

        public TextValue(string[] elements, CultureInfo cultureInfo)
        {
            _elements = (string[])elements.Clone();
            _cultureName = cultureInfo.Name;
        }

        /// <summary>
        /// Joins the values into one value, in the culture of the first of them.
        /// </summary>
        public TextValue(TextValue[] values)
            : this(Array.ConvertAll(values, value => value.AsString()), values.Length > 0 ? values[0].CultureInfo : CultureInfo.CurrentCulture)
        {
        }

        public static TextValue FromSpaceDelimited(string value)
        {
            return new TextValue(value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), CultureInfo.CurrentCulture);
        }

        public CultureInfo CultureInfo
        {
            get { return CultureInfo.GetCultureInfo(_cultureName); }
        }

        public int ElementCount
        {
            get { return _elements.Length; }
        }

        public TextValue this[int index]
        {
            get { return new TextValue(new[] { _elements[index] }, CultureInfo); }
        }

        /// <summary>
        /// A new array on every call, so the caller may change it.
        /// </summary>
        public TextValue[] Elements
        {
            get { return Array.ConvertAll(_elements, element => new TextValue(new[] { element }, CultureInfo)); }
        }

        public string AsString()
        {
            return string.Join(" ", _elements);
        }

        public TimeSpan AsTimeSpan()
        {
            return TimeSpan.Parse(AsString(), CultureInfo);
        }

        public override bool Equals(object obj)
        {
            TextValue other = obj as TextValue;
            return other != null && _elements.SequenceEqual(other._elements);
        }

        public override int GetHashCode()
        {
            return AsString().GetHashCode();
        }
    }
}
