/*
 * Tests parameter descriptors built on the Trip.Set structure from StructureTests: naming of a
 * structure field parameter, Compare reporting, DataContract round-tripping, parsing of a security
 * block, and value equality of SidDescription. The test class is itself the
 * ISidDifferencesCallback, so each ParameterChanged call appends its difference list to _reports.
 * The tests then check how many lists arrived and what each one holds.
 */
using System.Collections.Generic;
using System.Xml;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;
using Xunit;

namespace Obtanix.Sid.Tests
{
    public class ParameterTests : ISidDifferencesCallback
    {
        private readonly List<List<ParameterDifferenceType>> _reports = new List<List<ParameterDifferenceType>>();

        void ISidDifferencesCallback.ParameterChanged(ParameterDescriptor parameterDescriptor, ParameterDescriptor otherDescriptor, List<ParameterDifferenceType> differences)
        {
            _reports.Add(differences);
        }

        /// <summary>
        /// Always uses Fields[1], the Delay timer, whatever index is passed. Two parameters that
        /// differ only in index therefore still share one data type descriptor instance.
        /// </summary>
        private static StructureFieldParameterDescriptor Field(StructureDescriptor trip, int index, AccessType access = AccessType.ReadWrite, string initialValue = "30")
        {
            return new StructureFieldParameterDescriptor(new CommunicationProperties(), access, false, new TextValue(initialValue), trip.Fields[1], trip.Name, index);
        }

        [Fact]
        public void FieldParameterIsNamedAfterItsStructureAndField()
        {
            StructureFieldParameterDescriptor delay = Field(StructureTests.Parse(StructureTests.TripXml), 1);

            // The dot inside Trip.Set is escaped as a doubled dot and the P. prefix from
            // StructureTests.Parse is kept, giving P.Trip..Set, with .Delay added for the field.
            Assert.Equal(new ParameterName("P.Trip..Set.Delay"), delay.Name);
            Assert.Equal("P.Trip..Set", delay.BaseParameterName.EscapedName);
        }

        [Fact]
        public void CompareReportsAMovedFieldAndOtherDifferences()
        {
            StructureDescriptor trip = StructureTests.Parse(StructureTests.TripXml);

            // Identical parameters must produce no callback at all, not an empty list.
            Field(trip, 1).Compare(Field(trip, 1), this);
            Assert.Empty(_reports);

            // The second parameter differs in index, access and initial value. The expectations
            // show two separate callbacks: one with DataType alone, then one with Access followed
            // by InitialValue.
            Field(trip, 1).Compare(Field(trip, 2, AccessType.ReadOnly, "45"), this);
            Assert.Equal(2, _reports.Count);
            Assert.Equal(new[] { ParameterDifferenceType.DataType }, _reports[0]);
            Assert.Equal(new[] { ParameterDifferenceType.Access, ParameterDifferenceType.InitialValue }, _reports[1]);
        }

        [Fact]
        public void FieldParameterRoundTripsThroughSerialization()
        {
            StructureDescriptor trip = StructureTests.Parse(StructureTests.TripXml);
            StructureFieldParameterDescriptor delay = Field(trip, 1, AccessType.ReadOnly);

            // DataContractSerializer needs the concrete types reachable through the descriptor's
            // members passed as known types.
            var copy = Xml.RoundTrip(delay, typeof(ParameterName), typeof(CommunicationProperties), typeof(AccessType), typeof(TimerDescriptor),
                typeof(TextValue), typeof(RangeLimitDescriptor), typeof(ExpressionDescriptor));

            Assert.Equal(delay.Name, copy.Name);
            Assert.Equal(delay.BaseParameterName, copy.BaseParameterName);
            Assert.Equal(1, copy.Index);
            // TimerDescriptor compares by reference, so everything but the data type must match.
            copy.Compare(delay, this);
            Assert.Equal(new[] { ParameterDifferenceType.DataType }, Assert.Single(_reports));
        }

        /// <summary>
        /// Each item has a name and a data type element. The theory below removes the Random item,
        /// strips its name, or drops its Timer.
        /// </summary>
        private const string Security =
            "<ServlinkDASecurity>" +
            "<PasswordDataItem Name='Password'><String MaximumSize='16' /><Description>Secret</Description></PasswordDataItem>" +
            "<LevelDataItem Name='Level'><Timer Size='8' /><Maximum>3</Maximum></LevelDataItem>" +
            "<RandomDataItem Name='Random'><Timer Size='32' /></RandomDataItem>" +
            "</ServlinkDASecurity>";

        [Fact]
        public void SecurityBlockGivesItsThreeItems()
        {
            var security = new ServlinkDASecurityDescriptor("1", Xml.Parse(Security));

            Assert.Equal("Password", security.PasswordDescriptor.Name.EscapedName);
            Assert.Equal("Level", security.LevelDescriptor.Name.EscapedName);
            Assert.Equal("Random", security.RandomNumberDescriptor.Name.EscapedName);
        }

        [Theory]
        [InlineData("<RandomDataItem Name='Random'><Timer Size='32' /></RandomDataItem>", "")]
        [InlineData("<RandomDataItem Name='Random'>", "<RandomDataItem>")]
        [InlineData("<Timer Size='32' />", "")]
        public void SecurityBlockWithoutAllThreeValidItemsIsRejected(string item, string replacement)
        {
            // All three broken blocks must make the constructor throw XmlException.
            Assert.Throws<XmlException>(() => new ServlinkDASecurityDescriptor("1", Xml.Parse(Security.Replace(item, replacement))));
        }

        [Fact]
        public void SidDescriptionRoundTripsAndComparesByValue()
        {
            var description = new SidDescription("Spec-1", "Trip");

            // The round trip builds a new object, so this passes only through value equality.
            Assert.Equal(description, Xml.RoundTrip(description));
            Assert.Equal(description.GetHashCode(), new SidDescription("Spec-1", "Trip").GetHashCode());
            Assert.NotEqual(description, new SidDescription("Spec-1", "Other"));
            // A null first value is allowed. Two such descriptions are equal to each other but not
            // to one carrying Spec-1.
            Assert.Equal(new SidDescription(null, "Trip"), new SidDescription(null, "Trip"));
            Assert.NotEqual(new SidDescription(null, "Trip"), description);
        }
    }
}
