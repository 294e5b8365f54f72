/*
 * Checks three code types: string codes compare by value and round trip through XML, prefixed time
 * codes are built from a date and parsed back, and backup codes split into an item code and a
 * token and survive XML and binary serialization. OrderCode is a minimal subclass that only
 * supplies its prefix.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using Xunit;

namespace FenreTix.Tests.Codes
{
    public class CodeTests
    {
        /// <summary>
        /// A caller's time code, as the library expects callers to write them.
        /// </summary>
        [Serializable]
        public sealed class OrderCode : MITEBEX_PrefixedTimeCode
        {
            public OrderCode() { }
            public OrderCode(string value) : base(value) { }
            public OrderCode(DateTime value) : base(value) { }
            /// <summary>
            /// Values must begin with this prefix and an underscore, followed by the 19-digit tick
            /// count.
            /// </summary>
            public override string Prefix { get { return "ORD"; } }
        }

        [Fact]
        public void StringCodeComparesByValueAndRoundTrips()
        {
            // The implicit conversion from string makes a code with that value.
            MITEBEX_StringCode code = "item.42";
            MITEBEX_ICode other = new MITEBEX_StringCode("item.42");

            Assert.True(code == (MITEBEX_StringCode)other);
            Assert.Equal(0, code.CompareTo(other));
            // Comparison goes by characters, not numbers: in "item.42" against "item.5", '4' comes
            // before '5', so it is smaller.
            Assert.True(code.CompareTo(new MITEBEX_StringCode("item.5")) < 0);
            Assert.Equal("<code><codeValue>item.42</codeValue></code>", code.ToXmlNode().OuterXml);

            MITEBEX_StringCode read = new MITEBEX_StringCode();
            read.FromXmlString(code.ToXmlString(MITEBEX_EncodingXml.UTF16), MITEBEX_EncodingXml.UTF16);
            Assert.Equal(code, read);
        }

        [Fact]
        public void PrefixedTimeCodeIsMadeFromADateAndParsedBack()
        {
            DateTime date = new DateTime(2000, 1, 1);
            OrderCode code = new OrderCode(date);

            // Ticks are padded with zeros to 19 digits, enough for DateTime.MaxValue's ticks;
            // ticks 5 would give "ORD_0000000000000000005".
            Assert.Equal("ORD_" + date.Ticks.ToString().PadLeft(19, '0'), code.Value);
            Assert.Equal(date, new OrderCode(code.Value).DateTimeToken);
            Assert.Equal(date, MITEBEX_PrefixedTimeCode.GetDate(code.Value, null));
            Assert.True(code.IsValueValid(code.Value));
            // Two parameterless codes made one after the other must differ.
            Assert.NotEqual(new OrderCode().Value, new OrderCode().Value);
        }

        /// <summary>
        /// Rejected in turn: too few digits, a wrong prefix, an extra "_1" part, and a non-digit
        /// among the 19 characters.
        /// </summary>
        [Theory]
        [InlineData("ORD_5")]
        [InlineData("INV_0630822816000000000")]
        [InlineData("ORD_0630822816000000000_1")]
        [InlineData("ORD_06308228160000000x0")]
        public void PrefixedTimeCodeRejectsAMalformedValue(string value)
        {
            Assert.Throws<MITEBEX_ArgumentException>(() => new OrderCode(value));
            Assert.False(new OrderCode().IsValueValid(value));
        }

        [Fact]
        public void BackupCodeSplitsAtTheLastDotAndSurvivesSerialization()
        {
            // The split is at the last dot: "Hyde.Line#232.1234" gives item code "Hyde.Line#232"
            // and token "1234", though the item code has a dot of its own.
            MITEBEX_BackupCode code = new MITEBEX_BackupCode("Hyde.Line#232.1234");
            Assert.Equal("Hyde.Line#232", code.ItemCode.Value);
            Assert.Equal("1234", code.BackupToken);
            Assert.Equal("Hyde.Line#232.77", new MITEBEX_StringCode("Hyde.Line#232").GetBackupCodeForToken("77").Value);
            Assert.Equal("1234", MITEBEX_BackupCode.GetToken(code.Value));
            // "Hyde." has an empty token after its last dot, and "nodot" has no dot at all, so
            // both throw.
            Assert.Throws<MITEBEX_ArgumentException>(() => MITEBEX_BackupCode.GetToken("Hyde."));
            Assert.Throws<MITEBEX_ArgumentException>(() => new MITEBEX_BackupCode("nodot"));

            // FromXmlDom replaces the "x.1" the instance was made with.
            MITEBEX_BackupCode fromXml = new MITEBEX_BackupCode("x.1");
            fromXml.FromXmlDom(code.ToXmlDom());
            Assert.Equal("Hyde.Line#232", fromXml.ItemCode.Value);
            Assert.Equal("1234", fromXml.BackupToken);

            // BinaryFormatter needs the type marked [Serializable]; the copy must keep both the
            // value and the token.
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                formatter.Serialize(ms, code);
                ms.Position = 0;
                MITEBEX_BackupCode copy = (MITEBEX_BackupCode)formatter.Deserialize(ms);
                Assert.Equal(code.Value, copy.Value);
                Assert.Equal("1234", copy.BackupToken);
            }
        }
    }
}
