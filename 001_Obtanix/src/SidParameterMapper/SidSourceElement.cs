using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obtanix.SidParameterMapper
{
    [Serializable()]
    public class SidSourceElements : List<SidSourceElement>
    {
        public SidSourceElements()
        { }
    }

    /// <summary>
    /// Names one source SID specification of a set.
    /// </summary>
    [Serializable()]
    public class SidSourceElement
    {
        [XmlAttribute]
        public string Specification;
    }

    /// <summary>
    /// Converts one parameter of a source SID specification to one of the target.
    /// </summary>
    [Serializable()]
    public class ConversionElement
    {
        [XmlAttribute]
        public string FromParameter;

        [XmlAttribute]
        public string ToParameter;

        public DefaultElement Default;

        public ExpressionDataElement ExpressionData;
    }
}
