/*
 * Reads the attributes of a SID file's attribute node into read-only fields, applying defaults
 * where an attribute is absent. The constructor matches attribute names exactly and silently
 * ignores any name it does not handle. After the loop it requires a schema location, a non-default
 * identifier and a specification, throwing XmlException for the first one missing. A missing
 * application description falls back to the identifier's text. Equality and hashing cover every
 * field except StrictSpecificationCompatibility, which is also the only value that can change
 * after construction.
 */
using System;
using System.Xml;

using Obtanix.Utility;

namespace Obtanix.Sid.Descriptors
{
    public class SidAttributesDescriptor 
    {
        private readonly string _specification;
        private readonly string _schema;
        private readonly string _appDescription;
        private readonly ApplicationIdentifier _identifier;
        /// <summary>
        /// Stays null when the IdentifierAddress attribute is absent, so callers can tell "not
        /// given" from zero.
        /// </summary>
        private readonly uint? _identifierAddress = null;
        /// <summary>
        /// Defaults to 32 when no HandleSize attribute is present.
        /// </summary>
        private readonly int _handleSize = 32;
        /// <summary>
        /// Stays 0 when the Version attribute is absent.
        /// </summary>
        private readonly int _sidSpecVersion;
        private bool _strictSpecificationCompatibility;
        /// <summary>
        /// Defaults to most-significant byte first when the attribute is absent.
        /// </summary>
        private readonly bool _isMostSignificantByteFirst = true;

        public SidAttributesDescriptor(XmlNode sidAttributeNode)
        {
            foreach(XmlNode node in sidAttributeNode.Attributes)
            {
                if(node.Name.Equals("Specification"))
                {
                    _specification = node.Value;
                }
                else if (node.Name.Equals("xsi:noNamespaceSchemaLocation"))
                {
                    _schema = node.Value;
                }
                else if(node.Name.Equals("Identifier"))
                {
                    _identifier = ApplicationIdentifier.CreateFromSidFile( node.Value, ".sid");
                }
                else if (node.Name.Equals("IdentifierAddress"))
                {
                    // A non-numeric or out-of-range value makes XmlConvert throw, and that
                    // exception leaves the constructor.
                    _identifierAddress = XmlConvert.ToUInt32(node.Value);
                }
                else if(node.Name.Equals("ApplicationDescription"))
                {
                    _appDescription = node.Value;
                }
                else if(node.Name.Equals("Version"))
                {
                    _sidSpecVersion = XmlConvert.ToInt32( node.Value );
                }
                else if(node.Name.Equals("HandleSize"))
                {
                    // Only the exact text "32bit" gives 32. Any other value gives 40, including
                    // "40bit", "32Bit" or an empty string.
                    if( node.Value.Equals( "32bit" ) )
                    {
                        _handleSize = 32;
                    }
                    else
                    {
                        _handleSize = 40;
                    }
                }
                else if(node.Name.Equals("IsMostSignificantByteFirst"))
                {
                    // XmlConvert accepts "true", "false", "1" and "0". Any other text throws
                    // FormatException.
                    _isMostSignificantByteFirst = XmlConvert.ToBoolean( node.Value );
                }
                else if (node.Name.Equals("StrictSpecificationCompatibility"))
                {
                    _strictSpecificationCompatibility = XmlConvert.ToBoolean(node.Value);
                }
                else if(node.Name.Equals("NullTerminateMaxLengthStrings"))
                {
                }
            }

            if( string.IsNullOrEmpty(_schema) )
            {
                throw new System.Xml.XmlException("Invalid SID file. Unsupported schema version.");
            }

            // An identifier equal to a default-constructed ApplicationIdentifier counts as
            // missing, just like an absent attribute.
            if( _identifier == null || _identifier.Equals( new ApplicationIdentifier() ) )
            {
                throw new System.Xml.XmlException("Missing SID Identifier in SID file.");
            }

            if( string.IsNullOrEmpty(_specification) )
            {
                throw new XmlException("Invalid SID file; missing specification.");
            }

            if( string.IsNullOrEmpty(_appDescription) )
            {
                // After this line, the specification, schema, description and identifier are all
                // non-null, which Equals and GetHashCode depend on.
                _appDescription = _identifier.ToString();
            }
        }

        public string Specification
        {
            get { return _specification; }
        }

        public string Schema
        {
            get { return _schema; }
        }

        public string ApplicationDescription
        {
            get { return _appDescription; }
        }

        public ApplicationIdentifier Identifier
        {
            get { return _identifier; }
        }

        public uint? IdentifierAddress
        {
            get { return _identifierAddress; }
        }

        public int HandleSize
        {
            get { return _handleSize; }
        }

        public int SidSpecVersion
        {
            get { return _sidSpecVersion; }
        }

        public bool IsMostSignificantByteFirst
        {
            get { return _isMostSignificantByteFirst; }
        }

        public bool StrictSpecificationCompatibility
        {
            get { return _strictSpecificationCompatibility; }
            // Changing this flag does not affect Equals or GetHashCode, so an instance used as a
            // hash key keeps its bucket.
            set { _strictSpecificationCompatibility = value; }
        }

        public override bool Equals(object obj)
        {
            SidAttributesDescriptor otherDescriptor = obj as SidAttributesDescriptor;

            if( null == otherDescriptor )
            {
                return false;
            }
            else
            {
                // Neither object's string or identifier fields can be null here, because the
                // constructor rejects or fills in every one of them. The nullable address compares
                // equal when both values are null.
                return _specification.Equals(otherDescriptor._specification) &&
                    _schema.Equals(otherDescriptor._schema) &&
                    _appDescription.Equals(otherDescriptor._appDescription) &&
                    _identifier.Equals(otherDescriptor._identifier) &&
                    _identifierAddress == otherDescriptor._identifierAddress &&
                    _handleSize == otherDescriptor._handleSize && 
                    _sidSpecVersion == otherDescriptor._sidSpecVersion &&
                    _isMostSignificantByteFirst == otherDescriptor._isMostSignificantByteFirst;
            }
        }

        public override int GetHashCode()
        {
            // Combines the same fields that Equals compares, so equal objects hash alike. A null
            // address contributes 0.
            return 	 _specification.GetHashCode() ^ _schema.GetHashCode() ^ 
                 _appDescription.GetHashCode() ^ _identifier.GetHashCode() ^ _identifierAddress.GetHashCode() ^ 
                 _handleSize.GetHashCode() ^ _sidSpecVersion.GetHashCode() ^ _isMostSignificantByteFirst.GetHashCode();
        }

    }
}
