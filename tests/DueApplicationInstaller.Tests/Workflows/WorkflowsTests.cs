using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Due.ApplicationInstaller;
using Due.ApplicationInstaller.Workflows;
using DueApplicationInstaller.Due.ApplicationInstaller;
using Xunit;

namespace DueApplicationInstaller.Tests.Workflows
{
    /// <summary>
    /// The branches of the installer's workflows that the BootStrapper's switches do not reach here, each over a
    /// context built as the BootStrapper builds it. There is no SQL Server here: the database jobs end in their
    /// handled no-connection path.
    /// </summary>
    [Collection("Upgrade")]
    public class WorkflowsTests
    {
        [Fact]
        public void UpdateInstall_NewerUpdate_WaitsForTheUserToCloseARunningProgram()
        {
            using (var host = new Due_AI_TestHost())
            {
                Directory.CreateDirectory(Path.Combine(host.UpgradesDir, "99.0.0.1", "update"));
                string program = Path.Combine(host.Root, "DuePaint");
                // A process's name comes from its file name, so the copied sleep runs under the
                // name the question must show; this needs a Unix-like system.
                File.Copy("/bin/sleep", program);
                using (Process running = Process.Start(new ProcessStartInfo(program, "60") { UseShellExecute = false }))
                {
                    try
                    {
                        // The finally block kills the sleeping process even if Execute throws.
                        new Due_AI_UpdateInstallWorkflow(host.Context).Execute();
                    }
                    finally
                    {
                        running.Kill();
                    }
                }

                // The default answer is no, so the workflow records error 30012, never starts the
                // install step and leaves IsInstallationOk false.
                Assert.Contains("DuePaint", host.Questions.Single().Description);
                Assert.True(host.HasError(30012));
                Assert.DoesNotContain("Installazione dell'aggiornamento", host.StepsStarted);
                Assert.False(host.Context.IsInstallationOk);
            }
        }

        [Fact]
        public void ScriptSimulation_EndsInTheNoConnectionPath()
        {
            using (var host = new Due_AI_TestHost())
            {
                Due_AI_TestHost.Set("DUE|server", "127.0.0.1,1");
                // The failed connection gives one error 30005, a false SimulationOutcome, and a
                // NoConnectionException from later database calls.
                new Due_AI_ScriptSimulationWorkflow(host.Context).Execute();
                Assert.Contains("Impossibile collegarsi al database.", host.Errors.Single(e => e.Code == 30005).Description);
                Assert.False(host.Context.SimulationOutcome);
                Assert.Throws<NoConnectionException>(() => host.Context.AlertTableOutOfSpace());
            }
        }

        [Fact]
        public void Demos_ListedForTheReseller_AndInstalledFromTheirPackage()
        {
            using (var host = new Due_AI_TestHost())
            {
                Due_AI_TestHost.Set("DUE|Reseller", "Rivenditore");
                Due_AI_TestHost.Set("DUE|server", "127.0.0.1,1");
                // The second demo is for reseller "Altro", not the "Rivenditore" set above, so
                // only the first is listed.
                host.ServerFile("Repository/Demo/demos.xml",
                    "<Demos><Demo><Id>1</Id><Name>Ristorante</Name><FileName>ristorante.zip</FileName><DatabaseName>DD_DEMO</DatabaseName></Demo>" +
                    "<Demo><Id>2</Id><Name>Altrui</Name><Reseller>Altro</Reseller><FileName>altro.zip</FileName></Demo></Demos>");
                host.Zip("server/Repository/Demo/ristorante.zip", "DD_DEMO.bak");
                // Agreeing to 30004 lets the workflow go on from unpacking to installing the demo,
                // which then fails without a database and records error 30002.
                host.Answer = code => code == 30004;

                new Due_AI_DemoManagementWorkflow(host.Context).Execute();

                Assert.Equal("Ristorante", host.Context.AvailableDemos.Single().Name);
                Assert.True(File.Exists(Path.Combine(host.Context.AvailableDemos[0].LocalFolderPath, "DD_DEMO.bak")));
                // Skip(1) leaves out the first step name and checks the two that follow, in order.
                Assert.Equal(new[] { "Decompressione della demo", "Installazione della demo" }, host.StepsStarted.Skip(1));
                Assert.True(host.HasError(30002));
            }
        }

        [Fact]
        public void SqlServerSetup_DownloadedAndUnpacked_UpToTheQuestionToRunIt()
        {
            using (var host = new Due_AI_TestHost())
            {
                // The stub serves the SQL Server setup as a zip holding setup.exe.
                host.Zip("server/Lookup/SqlServerSetup/sqlserver.zip", "setup.exe");

                new Due_AI_SqlServerDownloadInstallWorkflow(host.Context, SqlServerOperation.Install).Execute();

                // The one question asked is 60004; the default no stops the workflow after
                // unpacking, with no install step, no error, and SqlServerInstalled still empty
                // (null counts as empty).
                Assert.Equal(60004, host.Questions.Single().Code);
                Assert.True(File.Exists(Path.Combine(host.Context.UpgradeHandler.SqlServerSetupDecompressedFolder, "setup.exe")));
                Assert.DoesNotContain(host.StepsStarted, s => s.StartsWith("Installazione"));
                Assert.Empty(host.Errors);
                Assert.Equal("", Due_AI_TestHost.Get("ApplicationInstaller|SqlServerInstalled") ?? "");
            }
        }
    }
}
