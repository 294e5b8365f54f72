/*
 * Tests the string list and the string codes list: moving, reversing and case-insensitive
 * searching, XML round trips, and the rule that neither list accepts a duplicate. For the string
 * list it also checks that a change refused by Add, Insert, the indexer or the constructor does
 * not raise Changed.
 */
using System;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using Xunit;

namespace FenreTix.Tests.Lists
{
    public class ListTests
    {
        [Fact]
        public void StringListAddsMovesReversesSearchesAndRoundTrips()
        {
            MITEBEX_XmlSerializableStringList list = new MITEBEX_XmlSerializableStringList(new[] { "alpha", "beta" });
            list.Add("Gamma");

            // MoveUp returns the new index: beta at 1 moves to 0.
            Assert.Equal(0, list.MoveUp(1));
            Assert.Equal(new[] { "beta", "alpha", "Gamma" }, list.ToArray());
            // A step of 5 from index 0 stops at the last index, 2.
            Assert.Equal(2, list.MoveByStep(0, 5));
            Assert.Equal(new[] { "alpha", "Gamma", "beta" }, list.ToArray());
            list.Reverse();
            Assert.Equal(new[] { "beta", "Gamma", "alpha" }, list.ToArray());
            // The search matches substrings regardless of case, so gAm finds Gamma, and an empty
            // string matches every item.
            Assert.Equal(new[] { "Gamma" }, list.FindAsArrayBySearchString("gAm", null));
            Assert.Equal(list.ToArray(), list.FindAsArrayBySearchString("", null));

            MITEBEX_XmlSerializableStringList read = new MITEBEX_XmlSerializableStringList();
            read.FromXmlString(list.ToXmlString(MITEBEX_EncodingXml.UTF8), MITEBEX_EncodingXml.UTF8);
            Assert.Equal(list.ToArray(), read.ToArray());
            // The XML holds one item element per entry.
            Assert.Equal(3, list.ToXmlDom().DocumentElement.SelectNodes("item").Count);
        }

        [Fact]
        public void StringListRefusesDuplicatesAndNullsEveryWayIn()
        {
            MITEBEX_XmlSerializableStringList list = new MITEBEX_XmlSerializableStringList(new[] { "a", "b" });
            int changes = 0;
            list.Changed += (s, e) => changes++;

            Assert.Throws<MITEBEX_ArgumentException>(() => list.Add("a"));
            Assert.Throws<MITEBEX_ArgumentException>(() => list.Insert(0, "b"));
            // Setting an index to a value held at another index also counts as a duplicate.
            Assert.Throws<MITEBEX_ArgumentException>(() => list[1] = "a");
            Assert.Throws<MITEBEX_ArgumentNullException>(() => list.Add((string)null));
            Assert.Throws<MITEBEX_ArgumentException>(() => new MITEBEX_XmlSerializableStringList(new[] { "x", "x" }));
            Assert.Equal(0, changes);

            // Setting the value an index already holds is accepted and still raises Changed, so
            // the count ends at two.
            list[1] = "b";
            list[1] = "c";
            Assert.Equal(new[] { "a", "c" }, list.ToArray());
            Assert.Equal(2, changes);
        }

        [Fact]
        public void CodesListRefusesEqualCodesAndRoundTrips()
        {
            MITEBEX_StringCodesList list = new MITEBEX_StringCodesList();
            list.Add(new MITEBEX_StringCode("b"));
            list.Add(new MITEBEX_StringCode("a"));

            // Codes are compared by value, so a new code equal to a stored one is refused and
            // Contains finds b.
            Assert.Throws<MITEBEX_ArgumentException>(() => list.Add(new MITEBEX_StringCode("a")));
            Assert.True(list.Contains(new MITEBEX_StringCode("b")));
            // MoveDown(0) moves b to index 1 and returns that index, giving a, b; Reverse then
            // turns the list back into b, a.
            Assert.Equal(1, list.MoveDown(0));
            list.Reverse();
            Assert.Equal(new[] { "b", "a" }, list.ToStringArray());
            Assert.Single(list.FindAsArrayBySearchString("A", null));

            MITEBEX_StringCodesList read = new MITEBEX_StringCodesList();
            read.FromXmlDom(list.ToXmlDom());
            Assert.Equal(new[] { "b", "a" }, read.ToStringArray());
            // The data set has one row per code.
            Assert.Equal(2, read.FindAsDataSet(null).Tables[0].Rows.Count);
        }
    }
}
