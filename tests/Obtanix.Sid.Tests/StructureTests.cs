/*
 * Tests StructureDescriptor, built either from Structure XML with a P. prefix and a Modes
 * enumeration lookup, or directly from field descriptors. TripXml declares a string, a timer with
 * limits, units and an expression, and an enumerated integer. The tests follow one value through
 * parsing, validation, streaming, primitive conversion and per-field extraction and insertion.
 * Invalid definitions are checked two ways: the constructor throws, and the static Parse leaves
 * its dictionary empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;
using Xunit;

namespace Obtanix.Sid.Tests
{
    public class StructureTests
    {
        internal const string TripXml =
            "<Structure Name='Trip.Set'>" +
            "<Field Name='Label'><String MaximumSize='8' /><Description>Trip name</Description></Field>" +
            "<Field Name='Delay'><Timer Size='16' Resolution='1' /><Minimum>0</Minimum><Maximum>600</Maximum><Units>s</Units><Expression>x*2</Expression></Field>" +
            "<Field Name='Mode'><EnumeratedInteger Enumeration='Modes' /></Field>" +
            "</Structure>";

        /// <summary>
        /// The Hashtable maps an Enumeration attribute value to its descriptor. A field naming any
        /// other enumeration, such as Colours, is rejected.
        /// </summary>
        internal static StructureDescriptor Parse(string xml)
        {
            var modes = new EnumerationDescriptor(new Dictionary<string, int> { { "Off", 0 }, { "On", 1 } });
            return new StructureDescriptor(Xml.Parse(xml), "1", "P.", new Hashtable { { "Modes", modes } });
        }

        [Fact]
        public void ParsesFieldsWithTheirTypesLimitsUnitsAndDescription()
        {
            StructureDescriptor trip = Parse(TripXml);

            Assert.Equal("P.Trip..Set", trip.Name.EscapedName);
            Assert.Equal(new[] { "Label", "Delay", "Mode" }, trip.Fields.Select(field => field.Name));
            Assert.IsType<StringDescriptor>(trip.Fields[0].DataTypeDescriptor);
            Assert.Equal("Trip name", trip.Fields[0].Description);
            Assert.IsType<TimerDescriptor>(trip.Fields[1].DataTypeDescriptor);
            Assert.Equal(new RangeLimitDescriptor(true, new TextValue("0")), trip.Fields[1].Minimum);
            Assert.Equal(new RangeLimitDescriptor(true, new TextValue("600")), trip.Fields[1].Maximum);
            Assert.Equal("s", trip.Fields[1].Units);
            Assert.NotNull(trip.Fields[1].ExpressionDescriptor);
            Assert.IsType<EnumeratedIntegerDescriptor>(trip.Fields[2].DataTypeDescriptor);
            // ByteCount sums field sizes: 8 for String MaximumSize='8', 2 for the 16-bit timer and
            // 4 for the enumerated integer.
            Assert.Equal(8 + 2 + 4, trip.ByteCount);
        }

        [Fact]
        public void InitialValueStoresEnumerationNamesAndNeedsOneMemberAField()
        {
            StructureDescriptor trip = Parse(TripXml);

            // Parse reads space-separated members in field order and stores an enumeration member
            // by name, so 1 becomes On. Only two members, or the out-of-range number 7, throw
            // FormatException.
            Assert.Equal("ab 30 On", trip.Parse("ab 30 1").AsString());
            Assert.Equal("ab 30 Off", trip.Parse("ab 30 Off").AsString());
            Assert.Throws<FormatException>(() => trip.Parse("ab 30"));
            Assert.Throws<FormatException>(() => trip.Parse("ab 30 7"));
        }

        [Fact]
        public void ValuesAreCheckedWrittenReadAndConvertedFieldByField()
        {
            StructureDescriptor trip = Parse(TripXml);
            // The timer member is written here as 00:00:30, while the primitive conversion below
            // gives 30.0 for it.
            TextValue value = TextValue.FromSpaceDelimited("ab 00:00:30 On");
            MemoryStream stream = new MemoryStream();

            Assert.True(trip.CanParse(trip.CreateValue("ab 30 On")));
            Assert.Throws<ArgumentException>(() => trip.CreateValue("ab 30"));
            Assert.Throws<ArgumentException>(() => trip.CreateValue("ab 30 Auto"));
            trip.WriteValueToStream(value, new DataStream(stream));
            // The written length, 11 bytes, differs from ByteCount's 14, so the stream form is not
            // the fixed field size. The expectation counts 3 bytes for ab and 4 each for the timer
            // and the enumeration.
            Assert.Equal(3 + 4 + 4, stream.Length);
            stream.Position = 0;
            // Reading back from the start must yield a value equal to the one written.
            Assert.Equal(value, trip.ReadValueFromStream(new DataStream(stream)));
            // The enumeration member On converts to its number 1.
            Assert.Equal(new IConvertible[] { "ab", 30.0, 1 }, trip.ConvertToPrimitive(value));
        }

        [Fact]
        public void FieldValuesAreExtractedAndInserted()
        {
            StructureDescriptor trip = Parse(TripXml);
            TextValue value = new TextValue(new[] { "ab", "30", "On" }, CultureInfo.InvariantCulture);

            Assert.Equal("30", trip.ExtractFieldValue(value, 1).AsString());
            // InsertFieldValue returns a new value; the next assertion shows the original is left
            // unchanged.
            Assert.Equal("ab 45 On", trip.InsertFieldValue(value, new TextValue("45"), 1).AsString());
            Assert.Equal("ab 30 On", value.AsString());
        }

        [Fact]
        public void LogicalFieldsFlattenBitFields()
        {
            // Two bit fields share one 8-bit timer base, so together they take 1 byte. Count adds
            // 2, giving the ByteCount of 3.
            var bits = new BitFieldsDescriptor(new TimerDescriptor(8, 1), new[]
            {
                new BitFieldDescriptor("Armed", new TimerDescriptor(8, 1), "flag"),
                new BitFieldDescriptor("Tripped", new TimerDescriptor(8, 1), "flag")
            });
            var structure = new StructureDescriptor(new ParameterName("Status"), new[]
            {
                new StructureFieldDescriptor("Flags", bits),
                new StructureFieldDescriptor("Count", new TimerDescriptor(16, 1))
            });

            // LogicalFields replaces the bit-field container with its members, and each member
            // keeps its own units. Fields still holds only the two declared fields.
            Assert.Equal(new[] { "Armed", "Tripped", "Count" }, structure.LogicalFields.Select(field => field.Name));
            Assert.Equal("flag", structure.LogicalFields[1].Units);
            Assert.Equal(2, structure.Fields.Count);
            Assert.Equal(3, structure.ByteCount);
        }

        [Theory]
        [InlineData("<Structure Name='S'><Field Name='A'><String MaximumSize='4' /></Field><Field Name='A'><String MaximumSize='4' /></Field></Structure>")]
        [InlineData("<Structure Name='S' />")]
        [InlineData("<Structure><Field Name='A'><String MaximumSize='4' /></Field></Structure>")]
        [InlineData("<Structure Name='S'><Field><String MaximumSize='4' /></Field></Structure>")]
        [InlineData("<Structure Name='S'><Field Name='A'><Timer Size='8' /><Maximum>-1</Maximum></Field></Structure>")]
        public void RejectsDuplicateFieldsNoFieldsAndMissingNames(string xml)
        {
            // The cases are a duplicate field name, no fields, no structure name, no field name,
            // and a Maximum of -1 on a timer.
            Assert.Throws<FormatException>(() => Parse(xml));

            var structures = new Dictionary<string, StructureDescriptor>();
            // The static Parse, given an empty prefix and no enumerations, must throw nothing for
            // these inputs and add nothing to the dictionary.
            StructureDescriptor.Parse(Xml.Parse(xml), "1", structures, new Hashtable(), "");
            Assert.Empty(structures);
        }

        [Theory]
        [InlineData("<Field Name='A'><Integer /></Field>")]
        [InlineData("<Field Name='A'><EnumeratedInteger Enumeration='Colours' /></Field>")]
        [InlineData("<Field Name='A' />")]
        public void RejectsAFieldWithoutAKnownDataType(string fieldXml)
        {
            // An unknown data type element, an unknown enumeration or no data type at all give
            // XmlException, unlike the FormatException for structural errors.
            Assert.Throws<XmlException>(() => Parse("<Structure Name='S'>" + fieldXml + "</Structure>"));
        }
    }
}
