/*
 * Tests SidAttributesDescriptor on a SID root element built from a format string whose {0} slot
 * takes optional attributes. It covers reading the required schema location, identifier and
 * specification, rejecting them with XmlException when absent or empty, and the defaults used when
 * the optional attributes are missing.
 */
using System.Xml;
using Obtanix.Sid.Descriptors;
using Xunit;

namespace Obtanix.Sid.Tests
{
    public class SidAttributesTests
    {
        private const string Root = "<SID xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:noNamespaceSchemaLocation='SID.xsd' Specification='Spec-1' Identifier='5418.sid' {0}/>";

        [Fact]
        public void ReadsTheRootAttributes()
        {
            var attributes = new SidAttributesDescriptor(Xml.Parse(string.Format(Root, "ApplicationDescription='Trip' Version='7' HandleSize='32bit' IsMostSignificantByteFirst='false' IdentifierAddress='12'")));

            Assert.Equal("Spec-1", attributes.Specification);
            Assert.Equal("SID.xsd", attributes.Schema);
            // The .sid extension is dropped from the Identifier attribute, leaving 5418.
            Assert.Equal("5418", attributes.Identifier.ToString());
            Assert.Equal("Trip", attributes.ApplicationDescription);
            Assert.Equal(7, attributes.SidSpecVersion);
            Assert.Equal(32, attributes.HandleSize);
            Assert.False(attributes.IsMostSignificantByteFirst);
            Assert.Equal(12u, attributes.IdentifierAddress);
        }

        [Fact]
        public void DescriptionFallsBackToTheIdentifierAndOtherHandleSizesGive40()
        {
            // Without ApplicationDescription, the identifier stands in for it. A HandleSize other
            // than 32bit is expected to give 40, and a missing IsMostSignificantByteFirst reads as
            // true.
            var attributes = new SidAttributesDescriptor(Xml.Parse(string.Format(Root, "HandleSize='40bit'")));

            Assert.Equal("5418", attributes.ApplicationDescription);
            Assert.Equal(40, attributes.HandleSize);
            Assert.True(attributes.IsMostSignificantByteFirst);
        }

        [Theory]
        [InlineData("xsi:noNamespaceSchemaLocation='SID.xsd'", "")]
        [InlineData("Identifier='5418.sid'", "")]
        [InlineData("Identifier='5418.sid'", "Identifier='.sid'")]
        [InlineData("Specification='Spec-1'", "")]
        public void RejectsAMissingSchemaIdentifierOrSpecification(string attribute, string replacement)
        {
            // An empty replacement removes the attribute. '.sid' leaves nothing before the
            // extension and must be rejected too.
            string xml = string.Format(Root, "").Replace(attribute, replacement);

            Assert.Throws<XmlException>(() => new SidAttributesDescriptor(Xml.Parse(xml)));
        }
    }
}
