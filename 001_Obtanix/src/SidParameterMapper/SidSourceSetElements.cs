/*
 * Classes for XML serialization: a source set holds a list of sid sources and a list of
 * conversions, both created empty by its constructor, while two elements made only of attributes
 * carry a default-override pair and a multiplier/offset pair, each with preset values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obtanix.SidParameterMapper
{
    [Serializable()]
    public class SidSourceSetElement
    {
        [XmlArray("SidSources"), XmlArrayItem("SidSource")]
        public SidSourceElements SidSources;

        [XmlArray("Conversions"), XmlArrayItem("Conversion")]
        public ConversionElements Conversions;

        public SidSourceSetElement()
        {
            // Both lists start empty rather than null, so entries can be added to a new set
            // without a null check.
            SidSources = new SidSourceElements();
            Conversions = new ConversionElements();
        }
    }

    [Serializable()]
    public class SidSourceSetElements : List<SidSourceSetElement>
    {
        public SidSourceSetElements()
        { }
    }

    [Serializable()]
    public class ConversionElements : List<ConversionElement>
    {
        public ConversionElements()
        { }
    }

    [Serializable()]
    public class DefaultElement
    {
        [XmlAttribute]
        public string FromSid { get; set; }

        [XmlAttribute]
        public string OverrideValue { get; set; }

        /// <summary>
        /// A public parameterless constructor lets XmlSerializer create the object; it sets FromSid
        /// to "Yes" and leaves the override empty.
        /// </summary>
        public DefaultElement()
        {
            OverrideValue = String.Empty;
            FromSid = "Yes";
        }

        public DefaultElement(string defaultOverrideValue, string fromSid)
        {
            OverrideValue = defaultOverrideValue;
            FromSid = fromSid;
        }
    }

    [Serializable()]
    public class ExpressionDataElement
    {
        [XmlAttribute]
        public string Multiplier;

        [XmlAttribute]
        public string Offset;

        public ExpressionDataElement()
        {
            // The defaults, multiplier "1" and offset "0", are kept as strings, like the
            // attributes they are written to.
            Multiplier = "1";
            Offset = "0";
        }

        public ExpressionDataElement(string multiplier, string offset)
        {
            Multiplier = multiplier;
            Offset = offset;
        }
    }
}
