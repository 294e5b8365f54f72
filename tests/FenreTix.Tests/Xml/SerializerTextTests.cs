/*
 * Checks that an empty serializable container round-trips to empty object XML. It also checks that
 * a process driver's XML leaves out the SecureString password yet reads back into the identical
 * XML.
 */
using System.Diagnostics;
using System.Security;
using FenreTix.Classes.Diagnostics;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Xml;
using Xunit;

namespace FenreTix.Tests.Xml
{
    public class SerializerTextTests
    {
        [Fact]
        public void PlainObjectWritesEmptyText_AndSecureStringNoElement()
        {
            var empty = new MITEBEX_XmlSerializableContainer();
            empty.FromXmlString(new MITEBEX_XmlSerializableContainer().ToXmlString(MITEBEX_EncodingXml.UTF8), MITEBEX_EncodingXml.UTF8);
            // An object with no content round-trips to the empty string, not to an empty element.
            Assert.Equal("", empty.GetObjectXml());

            var password = new SecureString();
            password.AppendChar('x');
            var driver = new MITEBEX_ProcessDriver();
            // The start info carries a password, which must not appear in the XML.
            driver.Setup("elenco", "elenco dei file", new ProcessStartInfo("ls") { Password = password }, MITEBEX_ProcessDriver.SetupBehaviour.ReplaceInnerReference, true);
            string xml = driver.ToXmlString(MITEBEX_EncodingXml.UTF8);
            Assert.DoesNotContain("<password", xml);

            var back = new MITEBEX_ProcessDriver();
            back.FromXmlString(xml, MITEBEX_EncodingXml.UTF8);
            // Reading and writing again must reproduce the same XML exactly.
            Assert.Equal(xml, back.ToXmlString(MITEBEX_EncodingXml.UTF8));
        }
    }
}
