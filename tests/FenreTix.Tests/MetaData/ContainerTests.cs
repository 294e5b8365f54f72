/*
 * Checks that MITEBEX_XmlSerializableContainer counts the objects set into it and the reads of
 * them, exposed through MITEBEX_ITrackingHandler, and that it survives the XmlSerializer and
 * BinaryFormatter copies made by the helper in EventSerializationTests.
 */
using System;
using FenreTix.Classes.Economy;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Trace;
using FenreTix.Tests.Events;
using Xunit;

namespace FenreTix.Tests.MetaData
{
    public class ContainerTests
    {
        [Fact]
        public void Container_TracksItsAssignmentsAndReads()
        {
            MITEBEX_ITrackingHandler tracking = new MITEBEX_XmlSerializableContainer();
            // Before any read, the time elapsed since the last request exceeds a year.
            Assert.True(tracking.LastRequestElapsedTime > TimeSpan.FromDays(365));

            var container = (MITEBEX_XmlSerializableContainer)tracking;
            container.SetObject("cassa");
            Assert.Equal("cassa", container.GetObject());
            // SetObject counts one assignment and GetObject one request, and the read brings the
            // elapsed time back under a minute.
            Assert.Equal(1, tracking.AssignmentsCounter);
            Assert.Equal(1, tracking.RequestsCounter);
            Assert.True(tracking.LastRequestElapsedTime < TimeSpan.FromMinutes(1));
            Assert.Contains("Requests Counter = 1", tracking.ToString());
        }

        [Fact]
        public void XmlContainer_RoundTripsThroughXmlSerializerAndBinaryFormatter()
        {
            var euro = new MITEBEX_CurrencyDescriptor { Symbol = "€", ISOSymbol = "EUR", Exchange = 1, Description = "Euro" };
            var container = new MITEBEX_XmlSerializableContainer();
            container.SetObject(euro);

            // The assignment count survives both copies, and each copy gives the same XML as the
            // stored currency descriptor.
            foreach (MITEBEX_XmlSerializableContainer back in EventSerializationTests.XmlAndBinaryCopies(container))
            {
                Assert.Equal(1, back.AssignmentsCounter);
                Assert.Equal(euro.ToXmlNode().OuterXml, back.GetObjectXml());
            }
        }
    }
}
