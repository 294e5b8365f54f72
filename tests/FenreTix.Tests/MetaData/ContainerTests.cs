using FenreTix.Classes.Economy;
using FenreTix.Classes.MetaData;
using FenreTix.Tests.Events;
using Xunit;

namespace FenreTix.Tests.MetaData
{
    public class ContainerTests
    {
        [Fact]
        public void XmlContainer_RoundTripsThroughXmlSerializerAndBinaryFormatter()
        {
            var euro = new MITEBEX_CurrencyDescriptor { Symbol = "€", ISOSymbol = "EUR", Exchange = 1, Description = "Euro" };
            var container = new MITEBEX_XmlSerializableContainer();
            container.SetObject(euro);

            foreach (MITEBEX_XmlSerializableContainer back in EventSerializationTests.XmlAndBinaryCopies(container))
            {
                Assert.Equal(1, back.AssignmentsCounter);
                Assert.Equal(euro.ToXmlNode().OuterXml, back.GetObjectXml());
            }
        }
    }
}
