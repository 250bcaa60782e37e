/*
 * Holds the text of an Expression element so two parameters' expressions can be compared.
 * InnerText joins the text of every descendant; Equals compares that text ordinally and
 * GetHashCode agrees with it.
 */
using System;
using System.Xml;

namespace Obtanix.Sid.Descriptors
{
    /// <summary>
    /// The text of a parameter's Expression element.
    /// </summary>
    [Serializable]
    public class ExpressionDescriptor
    {
        private readonly string _expression;

        public ExpressionDescriptor(XmlNode expressionNode)
        {
            _expression = expressionNode.InnerText;
        }

        public override bool Equals(object obj)
        {
            ExpressionDescriptor other = obj as ExpressionDescriptor;
            return other != null && _expression.Equals(other._expression);
        }

        public override int GetHashCode()
        {
            return _expression.GetHashCode();
        }
    }
}
