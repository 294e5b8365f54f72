/*
 * Drives the installer's start-up pieces: the status form that lists install steps, and the
 * command-line parser. The first test creates a real application context with its form, which the
 * assembly-wide attribute relies on. Steps are reported by name through StepStarted and
 * StepCompleted. The parser turns switches and a bare path into one Hashtable of parameters.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Due.ApplicationInstaller;
using DueApplicationInstaller.Due.ApplicationInstaller.Utils;
using Xunit;

// Every application context shows its form and tray icon on the one X display: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DueApplicationInstaller.Tests.ProgramStart
{
    public class ProgramStartTests
    {
        [Fact]
        public void StatusFormListsStepsStartedCompletedAndFailed()
        {
            // Disposing the context at the end closes its form and tray icon before the next test
            // creates its own.
            using (Due_AI_ApplicationContext context = new Due_AI_ApplicationContext(new Hashtable()))
            {
                ListView steps = context.ProcessStatusForm.Controls.OfType<ListView>().Single();

                context.StepStarted("Download");
                // Items are keyed by step name, and the Tag holds the step's info object.
                ListViewItem download = steps.Items["Download"];
                Due_AI_StepInfo info = (Due_AI_StepInfo)download.Tag;
                Assert.Equal("loading", download.ImageKey);
                Assert.True(info.Started);
                // The same info object is updated in place, so the flags read here change after
                // StepCompleted below.
                Assert.False(info.Completed);

                context.StepCompleted("Download", true);
                context.StepStarted("Installazione");
                context.StepCompleted("Installazione", false);

                // Steps keep the order in which they were started. A true result shows "done" and
                // a false one shows "error".
                Assert.Equal(new[] { "Download", "Installazione" }, steps.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal("done", download.ImageKey);
                Assert.True(info.Completed);
                Assert.Equal("error", steps.Items["Installazione"].ImageKey);
            }
        }

        [Fact]
        public void SwitchesKeepTheirCaseAndABarePathIsTheLocalPackage()
        {
            Hashtable parameters = Program.ParseArguments(new[]
            {
                "/dbUpd=1", "/dbCnnStr=Server=host;Database=DD_1", "/autocheck", "/tmp/update.zip"
            });

            Assert.Equal("1", parameters["dbUpd"]);
            // Switch names keep the case they were given, so a lookup in a different case misses.
            Assert.False(parameters.ContainsKey("dbupd"));
            Assert.Equal("Server=host;Database=DD_1", parameters["dbCnnStr"]);
            // A switch with no '=' is stored with an empty string.
            Assert.Equal(string.Empty, parameters["autocheck"]);
            // The path is stored under "upp" as the local package, even though it also starts with
            // '/'.
            Assert.Equal("/tmp/update.zip", parameters["upp"]);
            // Four arguments give exactly four entries, so nothing extra is added.
            Assert.Equal(4, parameters.Count);
        }
    }
}
