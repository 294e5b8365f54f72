/*
 * Exercises FenreTix data classes: a currency descriptor's XML round trip and its checks, a file
 * descriptor with and without its content, an XML container's counters, XSL transforms from a file
 * and from a node, and a sequence processor for doubles with its events. NewFolder gives each use
 * its own temp folder, which these tests leave in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FenreTix.Classes.Economy;
using FenreTix.Classes.IO;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.SequenceProcessor;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using Xunit;

namespace FenreTix.Tests.Data
{
    public class DataTests
    {
        internal static string NewFolder()
        {
            // The folder name is "i11_" plus 32 hex digits.
            string dir = Path.Combine(Path.GetTempPath(), "i11_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void Currency_RoundTripsThroughXml_RefusesBadRates_AndIsFoundInCultureData()
        {
            var euro = new MITEBEX_CurrencyDescriptor { Symbol = "€", ISOSymbol = "EUR", Exchange = 1.25, Description = "Euro" };
            var back = new MITEBEX_CurrencyDescriptor();
            back.FromXmlString(euro.ToXmlString(MITEBEX_EncodingXml.UTF8), MITEBEX_EncodingXml.UTF8);
            Assert.Equal("currency", euro.ToXmlNode().Name);
            // Comparing boxed arrays checks all four properties in one assertion.
            Assert.Equal(new object[] { "€", "EUR", 1.25, "Euro" }, new object[] { back.Symbol, back.ISOSymbol, back.Exchange, back.Description });
            // A zero exchange rate and a whitespace-only symbol are both refused.
            Assert.Throws<MITEBEX_ArgumentException>(() => euro.Exchange = 0);
            Assert.Throws<MITEBEX_ArgumentException>(() => euro.Symbol = " ");
            Assert.Equal("EUR", MITEBEX_CurrencyDescriptor.FindRegionInfoByCurrencyDescription("e.u.r.", null, null).ISOCurrencySymbol);
            // When no currency matches, the third argument comes back as the result.
            Assert.Equal("none", MITEBEX_CurrencyDescriptor.FindCurrencyISOSymbolByCurrencyDescription("XYZQ", null, "none"));
        }

        [Fact]
        public void FileDescriptor_DescribesAFile_WithAndWithoutContent()
        {
            string path = Path.Combine(NewFolder(), "nota.txt");
            File.WriteAllText(path, "contenuto");
            MITEBEX_FileDescriptor fd = MITEBEX_FileDescriptor.GetNewFileDescriptor(path);
            // "contenuto" is 9 ASCII characters, and File.WriteAllText writes UTF-8, so the length
            // is 9 bytes.
            Assert.Equal(new object[] { "nota.txt", ".txt", 9L }, new object[] { fd.Name, fd.Extension, fd.ValueLength });

            var back = new MITEBEX_FileDescriptor();
            back.FromXmlDom(fd.ToXmlDom());
            // After the round trip Value holds the file's bytes.
            Assert.Equal(Encoding.UTF8.GetBytes("contenuto"), back.Value);

            // This form leaves out the value element but keeps the length, "9".
            XmlDocument noValue = fd.ToXmlDomNoValue();
            Assert.Null(noValue.DocumentElement["value"]);
            Assert.Equal("9", noValue.DocumentElement["length"].InnerText);
            // A missing file gives null, not an exception.
            Assert.Null(MITEBEX_FileDescriptor.GetNewFileDescriptor(path + ".missing"));
        }

        [Fact]
        public void XmlContainer_KeepsCountersAndTheObjectXml()
        {
            var euro = new MITEBEX_CurrencyDescriptor { Symbol = "€", ISOSymbol = "EUR", Exchange = 1, Description = "Euro" };
            var container = new MITEBEX_XmlSerializableContainer();
            container.SetObject(euro);
            // Two assignments of the same object give an AssignmentsCounter of 2, which survives
            // the round trip with the allocation time.
            container.SetObject(euro);
            string xml = container.ToXmlString(MITEBEX_EncodingXml.UTF8);

            var back = new MITEBEX_XmlSerializableContainer();
            back.FromXmlString(xml, MITEBEX_EncodingXml.UTF8);
            Assert.True(back.IsDeserialized);
            Assert.Equal(2, back.AssignmentsCounter);
            Assert.Equal(euro.ToXmlNode().OuterXml, back.GetObjectXml());
            Assert.Equal(container.AllocationDateTime, back.AllocationDateTime);
        }

        [Fact]
        public void Xsl_TransformsFromAFileAndFromANode()
        {
            // Text output; the template matches p and writes "Ciao " followed by its n attribute.
            const string xsl = "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:output method='text'/>"
                             + "<xsl:template match='p'>Ciao <xsl:value-of select='@n'/></xsl:template></xsl:stylesheet>";
            string file = Path.Combine(NewFolder(), "t.xsl");
            File.WriteAllText(file, xsl);
            Assert.Equal("Ciao Mario", MITEBEX_UtilsXSL.GetXslTransformation("<p n='Mario'/>", file));
            // A missing stylesheet gives an empty string, not an exception.
            Assert.Equal(string.Empty, MITEBEX_UtilsXSL.GetXslTransformation("<p n='Mario'/>", file + ".missing"));
            // The output is read in the encoding the stylesheet declares
            string latin1 = Path.Combine(NewFolder(), "l.xsl");
            File.WriteAllText(latin1, xsl.Replace("method='text'", "method='text' encoding='ISO-8859-1'"));
            // "Niccolò" has a non-ASCII letter, which is what shows the declared encoding is
            // honoured.
            Assert.Equal("Ciao Niccolò", MITEBEX_UtilsXSL.GetXslTransformation("<p n='Niccolò'/>", latin1));

            var doc = new XmlDocument();
            doc.LoadXml(xsl);
            var fromNode = new MITEBEX_CompositeXslCompiledTransform();
            // Built from a node, CompiledTransform can be used straight away.
            fromNode.Initialize(doc.DocumentElement, null);
            var output = new StringWriter();
            fromNode.CompiledTransform.Transform(new XmlTextReader(new StringReader("<p n='Anna'/>")), null, output);
            Assert.Equal("Ciao Anna", output.ToString());

            var fromFile = new MITEBEX_CompositeXslCompiledTransform(file, null);
            Assert.Equal(file, fromFile.FilePath);
            Assert.Contains("xsl:stylesheet", fromFile.XslDomContent);
            // Reset drops the compiled transform, leaving CompiledTransform null.
            fromFile.Reset();
            Assert.Null(fromFile.CompiledTransform);
        }

        [Fact]
        public void DoubleSequence_RunsTheDelegatePerItem_WithEvents()
        {
            var processor = new MITEBEX_SequenceProcessor_Double();
            var log = new List<string>();
            // Sequence events carry index -1 and item events the item's index; the output count
            // grows 1, 2 because all items write to one list.
            processor.ProcessingSequenceStarted += (s, e) => log.Add("start" + e.Index);
            processor.ProcessingItemStarted += (s, e) => log.Add("item" + e.Index);
            processor.ProcessingItemFinished += (s, e) => log.Add("done" + e.Index + ":" + e.Output.Count);
            // "end-1" with no "busy" shows IsWorking is already false when the finished event
            // fires.
            processor.ProcessingSequenceFinished += (s, e) => log.Add("end" + e.Index + (processor.IsWorking ? "busy" : ""));

            // The delegate gets the source, the output list and the index and appends the doubled
            // item: 1.5 gives 3.0 and 2.0 gives 4.0.
            List<double> result = processor.ProcessSequence(new[] { 1.5, 2.0 }, (src, output, i) => output.Add(src[i] * 2));
            Assert.Equal(new List<double> { 3.0, 4.0 }, result);
            Assert.Equal(new[] { "start-1", "item0", "done0:1", "item1", "done1:2", "end-1" }, log);
            // Without a delegate the one given earlier is used again, so 3.5 gives 7.0; an empty
            // input is refused.
            Assert.Equal(new List<double> { 7.0 }, processor.ProcessSequence(new List<double> { 3.5 }));
            Assert.Throws<MITEBEX_ArgumentException>(() => processor.ProcessSequence(new double[0]));
            // A fresh processor with no delegate ever given throws.
            Assert.Throws<MITEBEX_InvalidOperationException>(() => new MITEBEX_SequenceProcessor_Double().ProcessSequence(new[] { 1.0 }));
        }
    }
}
