/*
 * Round-trips a two-entry property bag through XML strings in UTF-8 and Base64, through a DOM and
 * through files in plain, compressed and encrypted form. It also checks the serializer's typed
 * readers for defaults, type attributes and parse failures. Each test instance writes under its
 * own temporary folder, which Dispose removes.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using Xunit;

namespace FenreTix.Tests.Xml
{
    public class XmlRoundTripTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance; xUnit builds one instance per test, so tests never share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fenretix-i7-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder)) { Directory.Delete(_folder, true); }
        }

        private static MITEBEX_XmlSerializablePropertyBag NewBag()
        {
            MITEBEX_XmlSerializablePropertyBag bag = new MITEBEX_XmlSerializablePropertyBag();
            // The accented letter and the markup characters in the values check encoding and
            // escaping.
            bag.Add("city", "Forlì");
            bag.Add("street", "Via <Roma> & 5");
            return bag;
        }

        private static void AssertSameEntries(MITEBEX_XmlSerializablePropertyBag expected, MITEBEX_XmlSerializablePropertyBag actual)
        {
            // Compares the entries in order, not only as a set.
            Assert.Equal(expected.ToArray(), actual.ToArray());
        }

        [Fact]
        public void ObjectGoesToStringAndDomAndBack()
        {
            MITEBEX_XmlSerializablePropertyBag bag = NewBag();

            MITEBEX_XmlSerializablePropertyBag fromString = new MITEBEX_XmlSerializablePropertyBag();
            fromString.FromXmlString(bag.ToXmlString(MITEBEX_EncodingXml.UTF8), MITEBEX_EncodingXml.UTF8);
            AssertSameEntries(bag, fromString);

            MITEBEX_XmlSerializablePropertyBag fromBase64 = new MITEBEX_XmlSerializablePropertyBag();
            fromBase64.FromXmlString(bag.ToXmlString(MITEBEX_EncodingXml.BASE64), MITEBEX_EncodingXml.BASE64);
            AssertSameEntries(bag, fromBase64);

            XmlDocument dom = bag.ToXmlDom();
            Assert.Equal(bag.XmlNodeTagName, dom.DocumentElement.Name);
            MITEBEX_XmlSerializablePropertyBag fromDom = new MITEBEX_XmlSerializablePropertyBag();
            fromDom.FromXmlDom(dom);
            AssertSameEntries(bag, fromDom);
        }

        [Theory]
        [InlineData(MITEBEX_XmlDataFileType.PlainText)]
        [InlineData(MITEBEX_XmlDataFileType.Compressed)]
        [InlineData(MITEBEX_XmlDataFileType.Encrypted)]
        public void ObjectGoesToFileAndBack(MITEBEX_XmlDataFileType mode)
        {
            MITEBEX_XmlSerializablePropertyBag bag = NewBag();
            // The sub folder does not exist beforehand, so writing the file must create it.
            string file = Path.Combine(_folder, "sub", "bag.xml");

            bag.ToXmlFile(file, mode, "s3cret");
            MITEBEX_XmlSerializablePropertyBag read = new MITEBEX_XmlSerializablePropertyBag();
            read.FromXmlFile(file, mode, "s3cret");

            AssertSameEntries(bag, read);
        }

        [Fact]
        public void PasswordZipRefusesAWrongPassword()
        {
            string file = Path.Combine(_folder, "bag.zip");
            NewBag().ToXmlFile(file, MITEBEX_XmlDataFileType.Encrypted, "s3cret");

            // Any exception type is accepted, as long as reading with the wrong password fails.
            Assert.ThrowsAny<Exception>(() => new MITEBEX_XmlSerializablePropertyBag().FromXmlFile(file, MITEBEX_XmlDataFileType.Encrypted, "wrong"));
            // The "Forl" prefix avoids depending on how "ì" decodes; its absence shows the file
            // content is not plain text.
            Assert.DoesNotContain("Forl", File.ReadAllText(file));
        }

        [Fact]
        public void ReadersFallBackToTheDefaultAndKeepTypes()
        {
            XmlDocument dom = new XmlDocument();
            XmlNode root = dom.AppendChild(dom.CreateElement("root"));
            MITEBEX_IXmlSerializerDeserializer sd = MITEBEX_XmlSerializerDeserializer.Instance;
            DateTime date = new DateTime(2020, 2, 29, 13, 14, 15, 16);

            // With DontSerialize no type attribute is written; the Version below is written with
            // one holding its assembly-qualified name.
            sd.SerializeIntoXmlNode_DateTime(root, date, "date", MITEBEX_TypeSerializationMode.DontSerialize);
            sd.SerializeIntoXmlNode_Double(root, 0.1, "ratio");
            sd.SerializeIntoXmlNode_Version(root, new Version(1, 2, 3), "version", MITEBEX_TypeSerializationMode.ClassAssemblyQualifiedName);

            Assert.Equal(date, sd.FromParentXmlNode_DateTime(root, "date", DateTime.MinValue));
            // 0.1 must come back exactly, not merely close to it.
            Assert.Equal(0.1, sd.FromParentXmlNode_Double(root, "ratio", 0));
            Assert.Equal(new Version(1, 2, 3), sd.FromParentXmlNode_Version(root, "version", null));
            Assert.Equal(typeof(Version).AssemblyQualifiedName, root.SelectSingleNode("version").Attributes[sd.TypeTagName].Value);
            // A missing node returns the given default, 7.
            Assert.Equal(7, sd.FromParentXmlNode_Int32(root, "missing", 7));
            // A node that exists but cannot be parsed as Int32 throws rather than falling back to
            // the default.
            Assert.Throws<MITEBEX_DeserializationException>(() => sd.FromParentXmlNode_Int32(root, "date", 0));
        }
    }
}
