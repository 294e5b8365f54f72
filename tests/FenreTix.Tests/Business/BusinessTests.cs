/*
 * Checks that action descriptors survive a round trip through an XML node and turn into text
 * through ToString and through their type converters.
 */
using System;
using System.Xml;
using FenreTix.Classes.Business;
using Xunit;

namespace FenreTix.Tests.Business
{
    public class BusinessTests
    {
        [Fact]
        public void ActionDescriptors_RoundTripThroughXml_AndConvertToText()
        {
            var date = new DateTime(2020, 5, 6, 7, 8, 9);
            var src = new MITEBEX_LastUpdateDescriptor { ActionDate = date, AuthorCodeString = "mario" };
            XmlNode node = src.ToXmlNode();
            Assert.Equal("lastUpdateDescriptor", node.Name);
            var back = new MITEBEX_LastUpdateDescriptor();
            back.FromXmlNode(node);
            Assert.Equal(date, back.ActionDate);
            Assert.Equal("mario", back.AuthorCodeString);
            // A named author counts as known, while UNKNOWN_AUTHOR does not.
            Assert.True(back.HasKnownAuthor);
            Assert.False(new MITEBEX_ActionDescriptor(date, MITEBEX_ActionDescriptor.UNKNOWN_AUTHOR).HasKnownAuthor);
            // With no author the text comes from the library's resources
            Assert.Equal("Unknown author", new MITEBEX_ActionDescriptor().ToString());
            // A plain action descriptor goes through the converter too
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(MITEBEX_ActionDescriptor));
            // The expected text is built the same way, since concatenating a DateTime uses the
            // current culture's format: author, a space, then the date in parentheses.
            Assert.Equal("luigi (" + date + ")", converter.ConvertTo(new MITEBEX_ActionDescriptor(date, "luigi"), typeof(string)));
            var lastUpdateConverter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(MITEBEX_LastUpdateDescriptor));
            // The last-update descriptor's converter also takes a plain action descriptor.
            Assert.Equal("luigi (" + date + ")", lastUpdateConverter.ConvertTo(new MITEBEX_ActionDescriptor(date, "luigi"), typeof(string)));
        }
    }
}
