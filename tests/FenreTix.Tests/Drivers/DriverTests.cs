/*
 * Exercises five driver-level classes: a process driver that is started, killed and reports its
 * exit, a five-cent rounding preset, a paragraph list with substitution rules, a message template
 * that keeps an XSL stylesheet in a file store, and a buffered events writer. Most tests end by
 * writing the object to XML, reading it into a new instance and checking the copy. The nested
 * writer and the LoadEvents helper work as a pair: the writer flushes events to one file and the
 * helper reads that file back as an events list.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Xsl;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Diagnostics;
using FenreTix.Classes.Economy;
using FenreTix.Classes.Events;
using FenreTix.Classes.Messaging;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Text;
using FenreTix.Classes.Xml;
using FenreTix.Tests.Data;
using Xunit;

namespace FenreTix.Tests.Drivers
{
    public class DriverTests
    {
        /// <summary>
        /// Writes buffered events into its folder; GetFileName always fills the pattern with 1, so
        /// every flush targets log1.xml, which the writer test relies on.
        /// </summary>
        private sealed class EventsFileWriter : MITEBEX_FileSystemBufferedWriter<MITEBEX_IEvent>
        {
            public EventsFileWriter(DirectoryInfo folder) : base(folder, "log{0}.xml") { }
            /// <summary>
            /// Gives the base class a new MITEBEX_EventsList as its items list, the same type
            /// LoadEvents reads the file into.
            /// </summary>
            protected override object GetNewItemsList() { return new MITEBEX_EventsList(); }
            protected override string GetFileName() { return Path.Combine(TargetFolder.FullName, string.Format(FileNameFormat, 1)); }
        }

        [Fact]
        public void ProcessDriver_StartsWatchesAndStops_AndKeepsItsStartConfigurationAsXml()
        {
            var driver = new MITEBEX_ProcessDriver();
            // The arguments are name, description, program, program arguments and the
            // shell-execute flag, in the order the XML check below reads them back; sleep 30 keeps
            // the process alive long enough to be killed.
            driver.Setup("attesa", "un processo che aspetta", "sleep", "30", false);
            var exited = new ManualResetEvent(false);
            // The handler signals only when this driver is the sender, so the wait below succeeds
            // only if this process's exit is reported.
            driver.Exited += (s, e) => { if (s == driver) exited.Set(); };
            driver.Start();
            // Events are enabled after Start, and the test still expects Exited to fire once Kill
            // ends the process.
            driver.EnableRaisingEvents = true;
            Assert.False(driver.HasExited);
            driver.Kill();
            // Waits up to ten seconds for the Exited handler; a false result means the exit was
            // never reported.
            Assert.True(exited.WaitOne(10000));
            Assert.True(driver.HasExited);

            // The copy is built only from XML, so it holds the setup values but has no running
            // process.
            var back = new MITEBEX_ProcessDriver();
            back.FromXmlString(driver.ToXmlString(MITEBEX_EncodingXml.UTF8), MITEBEX_EncodingXml.UTF8);
            Assert.Equal(new object[] { "attesa", "un processo che aspetta", "sleep", "30", false },
                         new object[] { back.Name, back.Description, back.ToXmlNode()["fileName"].InnerText, back.ToXmlNode()["arguments"].InnerText, driver.ToXmlNode()["useShellExecute"].InnerText == "true" });
            // With no process behind it, the copy throws MITEBEX_Exception on HasExited instead of
            // returning a value.
            Assert.Throws<FenreTix.Classes.Utils.MITEBEX_Exception>(() => back.HasExited);
        }

        [Fact]
        public void Rounding_FiveCentPreset_AndItsXml()
        {
            MITEBEX_Rounding r = MITEBEX_Rounding.GetNewRoundingAt5Cent_HalfwayRoundedUp();
            // The preset rounds to the nearest 0.05: 3.87 is 0.02 from 3.85 and 0.03 from 3.90, so
            // it goes down to 3.85.
            Assert.Equal(3.85, r.Apply(3.87));
            // 3.875 lies exactly halfway between 3.85 and 3.90 and goes up, and -3.875 goes to
            // -3.9, so halfway values move away from zero.
            Assert.Equal(3.9, r.Apply(3.875));
            Assert.Equal(-3.9, r.Apply(-3.875));
            // A default rounding leaves the value unchanged.
            Assert.Equal(3.87, new MITEBEX_Rounding().Apply(3.87));

            var back = new MITEBEX_Rounding();
            back.FromXmlString(r.ToXmlString(MITEBEX_EncodingXml.UTF8), MITEBEX_EncodingXml.UTF8);
            Assert.Equal("rounding", r.ToXmlNode().Name);
            // The method and both parameters survive the XML round trip, and the copy constructor
            // below then rounds exactly like the preset.
            Assert.Equal(new object[] { MITEBEX_RoundingMethod.MidpointRoundingAwayFromZero, 20.0, 2.0 }, new object[] { back.Method, back.Parameter1, back.Parameter2 });
            Assert.Equal(3.85, new MITEBEX_Rounding(back).Apply(3.87));
        }

        [Fact]
        public void ParagraphList_RendersSubstitutesRemovesAndRoundTrips()
        {
            var list = new MITEBEX_TextParagraphList();
            // Add takes a title and a body, and the next two calls add paragraphs with only one of
            // them; ToString joins the present parts in order with the separator.
            list.Add("Titolo", "Corpo per {nome}");
            list.AddParagraphTitle("Solo titolo");
            list.AddParagraphBody("Solo corpo");
            Assert.Equal("Titolo|Corpo per {nome}|Solo titolo|Solo corpo", list.ToString("|"));
            // 43 is the summed length of the four texts: 6 + 16 + 11 + 10.
            Assert.Equal(43, list.TextContentLength);
            // Adding a paragraph equal to an existing one is refused.
            Assert.ThrowsAny<Exception>(() => list.Add("Titolo", "Corpo per {nome}"));

            var rules = new MITEBEX_SubstitutionRulesList();
            // The string holds two rules split by ';', each split by '=' into search and
            // replacement: 'Corpo' becomes 'Testo', and 'Solo ' with its space is removed.
            rules.Initialize("Corpo=Testo;Solo =", ";", "=");
            list.ApplySubstitutionRules(rules);
            // Matching is case-sensitive: the lowercase 'corpo' left after removing 'Solo ' is not
            // replaced.
            Assert.Equal("Titolo|Testo per {nome}|titolo|corpo", list.ToString("|"));
            // Removes '{nome}' from the second paragraph, leaving 'Testo per ' with its trailing
            // space, and reports one removal.
            Assert.Equal(1, list.RemovePlaceHolder("nome"));
            // Three removals: 'to' goes from 'Titolo', 'Testo per ' and 'titolo', giving 'Tilo',
            // 'Tes per ' and 'tilo'.
            Assert.Equal(3, list.RemoveString("to"));

            var back = new MITEBEX_TextParagraphList();
            // The XML copy holds the edited texts, not the ones first added.
            back.FromXmlString(list.ToXmlString(MITEBEX_EncodingXml.UTF8), MITEBEX_EncodingXml.UTF8);
            Assert.Equal("Tilo|Tes per |tilo|corpo", back.ToString("|"));
            var doc = new XmlDocument();
            doc.LoadXml("<p><a><title>T</title><body>B</body></a><b><title>U</title></b></p>");
            // The first element gives its title and body and the second only its title, so the
            // static builder reads whichever of the two children each element has.
            Assert.Equal("T\nB\nU", MITEBEX_TextParagraphList.GetParagraphsList(new[] { (XmlElement)doc.DocumentElement.FirstChild, (XmlElement)doc.DocumentElement.LastChild }).ToString("\n"));
        }

        [Fact]
        public void MessageTemplate_KeepsItsStylesheetInAStore()
        {
            MITEBEX_IIdentityProfile admin = MITEBEX_IdentityProfile.CreateSuperAdministrator();
            // Items go to a file store with .xsl files and .bak backups, keyed by string codes
            // under the store code 'stili'.
            var store = new MITEBEX_FileDAL(new MITEBEX_RootService(), DataTests.NewFolder(), MITEBEX_FSDALAutoConfigMode.RelativePathMustBeResolvedAgainstBinPath);
            store.ItemFileExtension = ".xsl";
            store.BackupFileExtension = ".bak";
            store.CodeType = typeof(MITEBEX_StringCode);
            store.CodeString = "stili";

            // The three strings become Key, Title and Body, as the check below shows; the
            // stylesheet is set separately through the store with an administrator profile.
            var template = new MITEBEX_MessageTemplate("benvenuto", "Benvenuto {nome}", "stile-benvenuto", store);
            template.SetStyleSheet("<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:output method='text'/>"
                                 + "<xsl:template match='p'>Ciao <xsl:value-of select='@n'/></xsl:template></xsl:stylesheet>", admin);
            // The stylesheet comes back compiled, and with text output and a template on p it
            // turns the n attribute into 'Ciao Mario'.
            XslCompiledTransform xsl = template.GetStyleSheet(admin);
            var output = new StringWriter();
            xsl.Transform(new XmlTextReader(new StringReader("<p n='Mario'/>")), null, output);
            Assert.Equal("Ciao Mario", output.ToString());

            var back = new MITEBEX_MessageTemplate(store);
            // The copy is rebuilt from the XML node and is given the same store through its
            // constructor.
            back.FromXmlNode(template.ToXmlNode());
            Assert.Equal(new[] { "messageTemplate", "benvenuto", "Benvenuto {nome}", "stile-benvenuto" }, new[] { template.ToXmlNode().Name, back.Key, back.Title, back.Body });
            // One placeholder is removed, and Body, which holds none, keeps its text.
            Assert.Equal(1, back.RemovePlaceHolder("nome"));
            Assert.Equal("stile-benvenuto", back.Body);
        }

        [Fact]
        public void FileBufferedWriter_FlushesIntoItsFolder_AndCleansUp()
        {
            DirectoryInfo folder = new DirectoryInfo(DataTests.NewFolder());
            var writer = new EventsFileWriter(folder);
            // Both events stay buffered until Flush writes them to log1.xml.
            writer.Add(new MITEBEX_Event("primo", "evento con una descrizione lunga"));
            writer.Add(new MITEBEX_Event("secondo", "altro evento"));
            writer.Flush();
            string file = Path.Combine(folder.FullName, "log1.xml");
            Assert.Equal(2, LoadEvents(file).Count);

            writer.Add(new MITEBEX_Event("terzo", "breve"));
            writer.Flush();
            // The second flush replaces the file's content instead of appending: only the third
            // event is in it, and the buffer is empty afterwards.
            Assert.Equal("terzo", Assert.Single(LoadEvents(file)).ShortDescription);
            Assert.Equal(0, writer.Count);

            // CleanUp deletes the files matching the pattern in the writer's folder and returns
            // true here.
            Assert.True(writer.CleanUp("*.xml"));
            Assert.False(File.Exists(file));
        }

        /// <summary>
        /// Reads a file written by the writer into a new events list.
        /// </summary>
        private static MITEBEX_EventsList LoadEvents(string file)
        {
            var events = new MITEBEX_EventsList();
            events.FromXmlFile(file);
            return events;
        }
    }
}
