/*
 * Checks the string and timer data type descriptors: validation and value creation, constraint
 * text, default range limits, building from a type id, and writing and reading values through a
 * DataStream, each against fixed expected values.
 */
using System;
using System.IO;
using System.Text;
using Obtanix.Sid.Descriptors;
using Obtanix.Utility;
using Xunit;

namespace Obtanix.Sid.Tests
{
    public class DataTypeTests
    {
        /// <summary>
        /// Writes a value, rewinds the same MemoryStream to its start and reads it back with the
        /// same descriptor, so the result shows whether reading undoes writing.
        /// </summary>
        private static TextValue RoundTrip(IDataTypeDescriptor dataType, TextValue value)
        {
            MemoryStream stream = new MemoryStream();
            dataType.WriteValueToStream(value, new DataStream(stream));
            stream.Position = 0;
            return dataType.ReadValueFromStream(new DataStream(stream));
        }

        [Fact]
        public void StringValuesMustFitAndBeEncodable()
        {
            // With MaximumSize 4 and ASCII, three characters pass while four already fail, and a
            // character outside ASCII fails as not encodable.
            var ascii = new StringDescriptor(Xml.Parse("<String MaximumSize='4' Encoding='ASCII' />"));

            Assert.True(ascii.IsValid("abc"));
            Assert.False(ascii.IsValid("abcd"));
            Assert.False(ascii.IsValid("é"));
            Assert.Equal("abc", ascii.CreateValue("abc").AsString());
            Assert.Throws<ArgumentException>(() => ascii.CreateValue("abcd"));
            Assert.Equal("ASCII", ascii.EncodingAsSidString());
        }

        [Theory]
        [InlineData("ASCII", "Enter up to 127 characters.")]
        [InlineData("UTF-16", "Enter up to 62 characters.")]
        [InlineData("UTF-8", "Enter up to 41..127 characters.  Limit varies with different characters.")]
        public void StringConstraintFollowsTheEncoding(string encoding, string constraint)
        {
            // The same MaximumSize of 128 yields a different constraint text per encoding; for
            // UTF-8 it is a range, since the byte count varies with the characters.
            var descriptor = new StringDescriptor(Xml.Parse($"<String MaximumSize='128' Encoding='{encoding}' />"));

            Assert.Equal(constraint, descriptor.WriteConstraintAsString());
            Assert.Equal(encoding, descriptor.EncodingAsSidString());
        }

        [Fact]
        public void UnknownStringEncodingIsRejected()
        {
            Assert.Throws<ArgumentException>(() => new StringDescriptor(Xml.Parse("<String MaximumSize='8' Encoding='EBCDIC' />")));
        }

        [Theory]
        [InlineData("ASCII", "abc", 4)]
        [InlineData("UTF-16", "äb", 6)]
        public void StringValueRoundTripsThroughADataStream(string encoding, string text, int byteCount)
        {
            var descriptor = new StringDescriptor(EncodingMap.GetEncoding(encoding), 16);
            MemoryStream stream = new MemoryStream();

            descriptor.WriteValueToStream(new TextValue(text), new DataStream(stream));

            // Pins the exact byte count written for each text: four for 'abc' in ASCII and six for
            // 'äb' in UTF-16.
            Assert.Equal(byteCount, stream.Length);
            Assert.Equal(text, RoundTrip(descriptor, new TextValue(text)).AsString());
        }

        [Fact]
        public void BuildDescriptorKnowsOnlyItsOwnTypeId()
        {
            // Each type's BuildDescriptor answers only its own type id and null for the other's;
            // the string one gives ASCII at size 128, the timer one size 32 and resolution 250.
            Assert.Equal(new StringDescriptor(Encoding.ASCII, 128), StringDescriptor.BuildDescriptor(80));
            Assert.Null(StringDescriptor.BuildDescriptor(0x42));
            var timer = Assert.IsType<TimerDescriptor>(TimerDescriptor.BuildDescriptor(0x42));
            Assert.Equal(32, timer.Size);
            Assert.Equal(250f, timer.Resolution);
            Assert.Null(TimerDescriptor.BuildDescriptor(80));
        }

        [Theory]
        [InlineData("42", true)]
        [InlineData("+007", true)]
        [InlineData("-1", false)]
        [InlineData("1.5", false)]
        [InlineData("", false)]
        public void TimerTakesUnsignedIntegers(string text, bool valid)
        {
            // Only unsigned integers parse; a leading plus and leading zeros are accepted, and the
            // created value keeps the text exactly as given.
            var timer = new TimerDescriptor(Xml.Parse("<Timer Size='16' Resolution='0.25' />"));

            Assert.Equal(valid, timer.CanParse(new TextValue(text)));
            if (valid)
            {
                Assert.Equal(text, timer.CreateValue(text).AsString());
            }
            else
            {
                Assert.Throws<ArgumentException>(() => timer.CreateValue(text));
            }
        }

        [Fact]
        public void TimerDefaultLimitsFollowItsSize()
        {
            // Default limits span the full unsigned range of the size: 0 to 65535 for 16 bits and
            // up to 255 for 8, while a 12-bit timer has no default maximum.
            var timer = new TimerDescriptor(16, 1);
            var zero = new RangeLimitDescriptor(true, new TextValue("0"));
            var max = new RangeLimitDescriptor(true, new TextValue("65535"));

            Assert.Equal(zero, timer.DefaultMinimumRangeLimit());
            Assert.Equal(max, timer.DefaultMaximumRangeLimit());
            Assert.Equal(new RangeLimitDescriptor(true, new TextValue("255")), new TimerDescriptor(8, 1).DefaultMaximumRangeLimit());
            Assert.Null(new TimerDescriptor(12, 1).DefaultMaximumRangeLimit());
            // A range equal to the defaults counts as unconstrained; lowering the maximum to 600
            // makes it constrained.
            Assert.False(timer.IsRangeConstrained(zero, max));
            Assert.True(timer.IsRangeConstrained(zero, new RangeLimitDescriptor(true, new TextValue("600"))));
        }

        [Fact]
        public void TimerRoundTripsAsResolutionStepsAndConvertsToSeconds()
        {
            var timer = new TimerDescriptor(32, 0.01f);
            MemoryStream stream = new MemoryStream();

            // Written from the text form 00:01:30; the bytes are checked exactly, and reading them
            // back gives the same text.
            timer.WriteValueToStream(new TextValue("00:01:30"), new DataStream(stream));

            Assert.Equal(new byte[] { 0, 0, 0x23, 0x28 }, stream.ToArray());
            Assert.Equal("00:01:30", RoundTrip(timer, new TextValue("00:01:30")).AsString());
            // ConvertToPrimitive answers seconds, so 1 minute 30 gives 90.
            Assert.Equal(90.0, timer.ConvertToPrimitive(new TextValue("00:01:30")));
            Assert.Equal(4, timer.ByteCount);
        }
    }
}
