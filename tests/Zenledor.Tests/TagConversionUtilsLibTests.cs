/*
 * Checks TagConverter's mapping between text tags and their long integer form. Round trips must
 * keep both the text and the prefix read from the integer. The Make and Split helpers must agree
 * with parsed text. Malformed text must map to Invalid_Tag_Value, which converts back to an empty
 * string and the Unknown prefix.
 */
using Xunit;
using Zenledor.TagConversionUtilsLib;

namespace Zenledor.Tests
{
    public class TagConversionUtilsLibTests
    {
        [Theory]
        [InlineData("V1H2", TagPrefixes.Vibro)]
        [InlineData("V3(5)1", TagPrefixes.Vibro)]
        [InlineData("T2", TagPrefixes.Tacho)]
        [InlineData("R4T", TagPrefixes.Regime)]
        [InlineData("CT", TagPrefixes.Common)]
        [InlineData("MC7", TagPrefixes.Machine)]
        [InlineData("E16S", TagPrefixes.Element)]
        [InlineData("D1T10", TagPrefixes.Device)]
        public void TextAndIntegerFormsRoundTrip(string text, TagPrefixes prefix)
        {
            // Each tag must parse, give its prefix back from the number alone, and print back to
            // exactly the same text, so the integer form loses nothing that the text holds.
            long tag = TagConverter.StrTag2IntTag(text);
            Assert.NotEqual(TagConverter.Invalid_Tag_Value, tag);
            Assert.Equal(prefix, TagConverter.ExtractTagPrefix(tag));
            Assert.Equal(text, TagConverter.IntTag2StrTag(tag));
        }

        [Fact]
        public void MakeAndSplitAgreeWithTheText()
        {
            long vibro = TagConverter.StrTag2IntTag("V12A3");
            // The text V12A3 and the parts point 12, PointByIndex, direction 11 and parameter 3
            // build the same integer. Splitting that integer gives the four parts back.
            Assert.Equal(TagConverter.MakeVibroParameterIntTag(12, ParameterTagIDs.PointByIndex, 11, 3), vibro);
            ushort point = 0; ParameterTagIDs id = ParameterTagIDs.ErrorType; byte direction = 0, param = 0;
            Assert.True(TagConverter.SplitVibroParameterTag(vibro, ref point, ref id, ref direction, ref param));
            Assert.Equal(new object[] { (ushort)12, ParameterTagIDs.PointByIndex, (byte)11, (byte)3 }, new object[] { point, id, direction, param });
            // The tacho splitter refuses a vibro tag and returns false.
            Assert.False(TagConverter.SplitTachoParameterTag(vibro, ref point, ref id));
            // Direction 9 with TableData prints as V1H followed by D. The D is swapped for a star
            // before the comparison.
            Assert.Equal("V1H*", TagConverter.MakeVibroParameterStrTag(1, ParameterTagIDs.TableData, 9, 0).Replace('D', '*'));
            Assert.Equal(TagConverter.StrTag2IntTag("CT"), TagConverter.MakeCommonIntTag(CommonTagIDs.Time));
            Assert.Equal(TagConverter.StrTag2IntTag("T2"), TagConverter.MakeTachoParameterIntTag(2, ParameterTagIDs.PointByIndex));

            ushort device = 0; DeviceTagIDs deviceId = 0;
            Assert.True(TagConverter.SplitDeviceDataTag(TagConverter.StrTag2IntTag("D3T5"), ref device, ref deviceId));
            Assert.Equal(DeviceTagIDs.Time, deviceId);
            ushort element, index; ElementTagIDs elementId;
            Assert.True(TagConverter.SplitElementTag(TagConverter.StrTag2IntTag("E2D4"), out element, out elementId, out index));
            Assert.Equal(new object[] { (ushort)2, ElementTagIDs.DiagnosesWord, (ushort)4 }, new object[] { element, elementId, index });
        }

        /// <summary>
        /// The rows are text with too few parts, a leading zero in the point number, a point number
        /// above the ushort maximum of 65535, and null. Each must give the invalid value.
        /// </summary>
        [Theory]
        [InlineData("V1H")]
        [InlineData("V01H2")]
        [InlineData("T70000")]
        [InlineData(null)]
        public void MalformedTextGivesTheInvalidTag(string text)
        {
            Assert.Equal(TagConverter.Invalid_Tag_Value, TagConverter.StrTag2IntTag(text));
            Assert.Equal("", TagConverter.IntTag2StrTag(TagConverter.Invalid_Tag_Value));
            Assert.Equal(TagPrefixes.Unknown, TagConverter.ExtractTagPrefix(TagConverter.Invalid_Tag_Value));
        }
    }
}
