/*
 * Round-trips an event through both XmlSerializer and BinaryFormatter and checks that its code,
 * descriptions and extended properties survive each copy; the container tests use the same generic
 * helper.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Events;
using Xunit;

namespace FenreTix.Tests.Events
{
    public class EventSerializationTests
    {
        /// <summary>The copies of value read back from XmlSerializer and from BinaryFormatter.</summary>
        internal static T[] XmlAndBinaryCopies<T>(T value)
        {
            var xml = new XmlSerializer(typeof(T));
            var text = new StringWriter();
            xml.Serialize(text, value);
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, value);
            // Rewinds the stream written above; without this, Deserialize would start reading at
            // its end.
            stream.Position = 0;
            // The XML copy comes first in the array and the binary copy second.
            return new[] { (T)xml.Deserialize(new StringReader(text.ToString())), (T)new BinaryFormatter().Deserialize(stream) };
        }

        [Fact]
        public void Event_RoundTripsThroughXmlSerializerAndBinaryFormatter()
        {
            var ev = new MITEBEX_Event("Avvio", "Avvio del servizio") { Code = new MITEBEX_StringCode("E7") };
            ev.ExtendedProperties["cassa"] = "2";

            foreach (MITEBEX_Event back in XmlAndBinaryCopies(ev))
            {
                Assert.Equal("E7", back.Code.Value);
                Assert.Equal("Avvio", back.ShortDescription);
                Assert.Equal("Avvio del servizio", back.Description);
                Assert.Equal("2", back.ExtendedProperties["cassa"]);
            }
        }
    }
}
