/*
 * Tests three text helpers: a word-search predicate combining words with AND, OR or NOT, a
 * name-plus-description formatter and a mailto address builder. The word predicate is subclassed
 * so that each item supplies the text to search, and FindAll uses its Match method directly as the
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Messaging;
using FenreTix.Classes.Text;
using Xunit;

namespace FenreTix.Tests.Text
{
    public class TextTests
    {
        private sealed class Named : MITEBEX_IHasName_Get
        {
            public string Name { get; set; }
            /// <summary>
            /// The parentheses make it visible in the SmartDescription test when the object's own
            /// ToString was used.
            /// </summary>
            public override string ToString() { return "(" + Name + ")"; }
        }

        private sealed class Described : MITEBEX_IHasName_Get, MITEBEX_IHasDescription_Get<string>
        {
            public string Name { get; set; }
            public string Description { get; set; }
        }

        private sealed class NamedWords : MITEBEX_ContainsWords<Named>
        {
            public NamedWords(string words, MITEBEX_MatchOperator op) : base(words, op) { }
            /// <summary>
            /// The matched text is the item's name.
            /// </summary>
            public override string GetStringContentFromTargetObject(Named s) { return s.Name; }
        }

        [Fact]
        public void WordSearchPredicate_AndOrNotAndWildcard()
        {
            var items = new List<Named> { new Named { Name = "Pasta al pomodoro" }, new Named { Name = "Pizza margherita" }, new Named { Name = "Pasta e pizza" } };
            // Runs Match as the FindAll predicate and returns the matching names in list order.
            Func<string, MITEBEX_MatchOperator, string[]> find = (w, op) => items.FindAll(new NamedWords(w, op).Match).Select(n => n.Name).ToArray();
            // Matching ignores case and the double space between words; AND needs every word, so
            // only the item holding both matches.
            Assert.Equal(new[] { "Pasta e pizza" }, find("PASTA  pizza", MITEBEX_MatchOperator.AND));
            Assert.Equal(new[] { "Pasta al pomodoro", "Pasta e pizza" }, find("pomodoro pasta", MITEBEX_MatchOperator.OR));
            // NOT keeps the items that contain none of the words.
            Assert.Equal(new[] { "Pizza margherita" }, find("pasta", MITEBEX_MatchOperator.NOT));
            // A lone "*" matches all three items.
            Assert.Equal(3, find("*", MITEBEX_MatchOperator.AND).Length);
            // A blank word string under NOT matches nothing at all.
            Assert.Empty(find(" ", MITEBEX_MatchOperator.NOT));
        }

        [Fact]
        public void SmartDescription_NameAndDescription()
        {
            // A description is appended to the name after one space.
            Assert.Equal("Rossi Mario Rossi", new MITEBEX_SmartDescription<Described>(new Described { Name = "Rossi", Description = "Mario Rossi" }).ToString());
            // Without a description, the object's ToString follows the name.
            Assert.Equal("Rossi (Rossi)", new MITEBEX_SmartDescription<Named>(new Named { Name = "Rossi" }).ToString());
            // A null object gives a single space.
            Assert.Equal(" ", new MITEBEX_SmartDescription<Named>(null).ToString());
        }

        [Fact]
        public void MailClientHelper_BuildsTheMailtoAddress()
        {
            // The "&" in the subject becomes "_", so it cannot start a new parameter. The null bcc
            // and the empty attachment are left out, and several recipients stay joined by ";".
            Assert.Equal("mailto:a@b.it;e@f.it?cc=c@d.it&subject=Ordine 12 _ fattura&body=Ciao",
                MITEBEX_MessagingUtils.GetMailToUri("a@b.it;e@f.it", "c@d.it", null, "Ordine 12 & fattura", "Ciao", ""));
            // A blank bcc and a null subject are both left out, and the attachment path is quoted
            // with its "&" replaced by "_".
            Assert.Equal("mailto:a@x.it?body=x&Attach=\"/tmp/a_b.pdf\"", MITEBEX_MessagingUtils.GetMailToUri("a@x.it", "", " ", null, "x", "/tmp/a&b.pdf"));
        }
    }
}
