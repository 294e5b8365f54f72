/*
 * Checks that a property bag flattens an object's readable properties into keys made of a prefix,
 * a dot and the property name. Each key is written as an element of a flat XML document and read
 * back as string values.
 */
using System.Xml;
using FenreTix.Classes.MetaData;
using Xunit;

namespace FenreTix.Tests.Xml
{
    public class PropertyBagTests
    {
        public sealed class Customer
        {
            public string Name { get { return "Rossi"; } }
            public int Age { get { return 42; } }
        }

        [Fact]
        public void ObjectPropertiesGoToFlatXmlAndBack()
        {
            MITEBEX_XmlSerializablePropertyBag bag = new MITEBEX_XmlSerializablePropertyBag();
            string[] keys = bag.AddObjectProperties("customer", new Customer());

            // The keys are expected in the order in which the properties are declared.
            Assert.Equal(new[] { "customer.Name", "customer.Age" }, keys);
            XmlDocument dom = bag.ToNativeXmlDom();
            Assert.Equal("Rossi", dom.DocumentElement.SelectSingleNode("customer.Name").InnerText);

            MITEBEX_XmlSerializablePropertyBag read = new MITEBEX_XmlSerializablePropertyBag();
            read.FromNativeXmlDom(dom);
            Assert.Equal("Rossi", read["customer.Name"]);
            // The int property comes back as the string "42"; types are not kept.
            Assert.Equal("42", read["customer.Age"]);
            Assert.Equal(2, read.Count);
        }
    }
}
