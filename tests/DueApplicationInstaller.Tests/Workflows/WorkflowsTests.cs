using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Due.ApplicationInstaller;
using Due.ApplicationInstaller.Workflows;
using Due.BootStrapper;
using DueApplicationInstaller.Due.ApplicationInstaller;
using Xunit;

namespace DueApplicationInstaller.Tests.Workflows
{
    /// <summary>
    /// The workflows of the installer, each over a context built as the BootStrapper builds it. There is no
    /// SQL Server here: the database jobs end in their handled no-connection path.
    /// </summary>
    [Collection("Upgrade")]
    public class WorkflowsTests
    {
        private const string NO_SERVER = "Server=127.0.0.1,1;Database=DD_AZIENDA;User Id=sa;Password=x;Connect Timeout=2";

        [Fact]
        public void SideTools_DownloadedWhenOnline()
        {
            using (var host = new Due_AI_TestHost())
            {
                host.ServerFile("Repository/Support/assistenza_v2.exe");

                host.Run(new Due_AI_AssistenzaSoftwareDownloadInstallWorkflow(host.Context));

                Assert.True(File.Exists(Path.Combine(host.InstallDir, "assistenza.exe")));
                Assert.Equal("assistenza_v2.exe", host.Context.GetNomeSoftwareAssistenza());
                Assert.Contains(host.Infos, i => i.Code == 20003);
                Assert.Contains("Download software assistenza.", host.StepsStarted);
                Assert.Empty(host.Errors);
                Assert.Equal(0, host.DialogsClosed);
            }
        }

        [Fact]
        public void SideTools_OfflineEachWorkflowTellsTheUserAndDownloadsNothing()
        {
            using (var host = new Due_AI_TestHost(online: false))
            {
                host.ServerFile("Repository/Support/assistenza_v2.exe");

                host.Run(new Due_AI_AssistenzaSoftwareDownloadInstallWorkflow(host.Context));
                host.Run(new Due_AI_Framework48DownloadInstallWorkflow(host.Context));
                host.Run(new Due_AI_FEDownloadInstallWorkflow(host.Context));
                host.Run(new Due_AI_selvarioNewsDownloadInstallWorkflow(host.Context));
                host.Run(new Due_AI_RustDeskDownloadInstallWorkflow(host.Context));

                Assert.Equal(5, host.DialogsClosed);
                Assert.False(File.Exists(Path.Combine(host.InstallDir, "assistenza.exe")));
                Assert.DoesNotContain(host.Infos, i => i.Code == 20003);
            }
        }

        [Fact]
        public void DiscoverDownloadExtract_RefusedForTheLicence()
        {
            using (var host = new Due_AI_TestHost())
            {
                host.Run(new Due_AI_DiscoverDownloadAndExtractWorkflow(host.Context, true));

                Assert.Contains("licenza", host.Errors.Single(e => e.Code == 10002).Description);
                Assert.False(host.Context.UpdateFound);
                Assert.False(host.Context.DownloadPerformed);
                Assert.Empty(host.Questions);
            }
        }

        [Fact]
        public void LocalUpdatePackage_CheckedUnpackedAndInstalledUpToTheInstallerLaunch()
        {
            using (var host = new Due_AI_TestHost())
            {
                string package = host.Zip("manual.zip", "ReadMe.txt", "setup.update", "scripts/A_CMP_1.sql");
                host.Context.UpgradeHandler.UpdateSource = Due_UpgradeHandler.UpdateSources.LocalPackage;

                host.Run(new Due_AI_GetUpdateFromLocalDriveExtractAndInstallWorkflow(host.Context, package));

                Assert.True(File.Exists(Path.Combine(host.UpgradesDir, "18.2.0.5", "update", "setup.update")));
                Assert.Contains(host.Questions, q => q.Code == 30014);
                // The stand-in installer is no program: its launch is attempted and fails.
                Assert.Equal("Installazione dell'aggiornamento", host.StepsStarted.Last());
                Assert.True(host.HasError(30020));
                Assert.False(host.Context.IsInstallationOk);
            }
        }

        [Fact]
        public void LocalUpdatePackage_WithoutReadMe_StopsBeforeUnpacking()
        {
            using (var host = new Due_AI_TestHost())
            {
                host.Context.UpgradeHandler.UpdateSource = Due_UpgradeHandler.UpdateSources.LocalPackage;

                host.Run(new Due_AI_GetUpdateFromLocalDriveExtractAndInstallWorkflow(host.Context, host.Zip("manual.zip", "setup.update")));

                Assert.True(host.HasError(371277));
                Assert.False(Directory.Exists(host.UpgradesDir));
            }
        }

        [Fact]
        public void UpdateInstall_NothingToInstall_ClearsTheScheduledInstallation()
        {
            using (var host = new Due_AI_TestHost())
            {
                Due_AI_TestHost.Set(@"DUE\NSIS|InstallationDate", "2026-12-31");
                host.Run(new Due_AI_UpdateInstallWorkflow(host.Context));
                Assert.Contains(host.Infos, i => i.Code == 10000);
                Assert.Null(Due_AI_TestHost.Get(@"DUE\NSIS|InstallationDate"));

                // the last downloaded update is the installed version
                Directory.CreateDirectory(Path.Combine(host.UpgradesDir, host.Context.GetCurrentSoftwareVersion(), "update"));
                Due_AI_TestHost.Set(@"DUE\NSIS|InstallationDate", "2026-12-31");
                host.Run(new Due_AI_UpdateInstallWorkflow(host.Context));
                Assert.Contains(host.Infos, i => i.Code == 1000);
                Assert.Null(Due_AI_TestHost.Get(@"DUE\NSIS|InstallationDate"));
                Assert.Empty(host.StepsStarted);
            }
        }

        [Fact]
        public void UpdateInstall_NewerUpdate_WaitsForTheUserToCloseARunningProgram()
        {
            using (var host = new Due_AI_TestHost())
            {
                Directory.CreateDirectory(Path.Combine(host.UpgradesDir, "99.0.0.1", "update"));
                string program = Path.Combine(host.Root, "DuePaint");
                File.Copy("/bin/sleep", program);
                using (Process running = Process.Start(new ProcessStartInfo(program, "60") { UseShellExecute = false }))
                {
                    try
                    {
                        host.Run(new Due_AI_UpdateInstallWorkflow(host.Context));
                    }
                    finally
                    {
                        running.Kill();
                    }
                }

                Assert.Contains("DuePaint", host.Questions.Single().Description);
                Assert.True(host.HasError(30012));
                Assert.DoesNotContain("Installazione dell'aggiornamento", host.StepsStarted);
                Assert.False(host.Context.IsInstallationOk);
            }
        }

        [Fact]
        public void DatabaseUpdate_ScriptFailsWithoutServer_ReportedPerScript()
        {
            using (var host = new Due_AI_TestHost(dbToUpdateConnStr: NO_SERVER, dbType: Due_UpgradeHandler.DbType.Company))
            {
                string scripts = Directory.CreateDirectory(Path.Combine(host.UpgradesDir, "18.2.0.5", "update", "scripts")).FullName;
                File.WriteAllText(Path.Combine(scripts, "A_CMP_1.sql"), "SELECT 1");
                File.WriteAllText(Path.Combine(scripts, "B_POS_1.sql"), "SELECT 1");

                host.Run(new Due_AI_DatabaseUpdateWorkflow(host.Context));

                Assert.Contains(host.Questions, q => q.Code == 40007);
                Assert.Equal(new[] { "A_CMP_1.sql: Esecuzione in corso...", "A_CMP_1.sql: ERRORE" }, host.Progress);
                Assert.True(host.HasError(40012));
                Assert.True(host.HasError(40013));
            }
        }

        [Fact]
        public void PosDbCheck_AndScriptSimulation_EndInTheNoConnectionPath()
        {
            using (var host = new Due_AI_TestHost())
            {
                host.Context.TargetInstanceName = "127.0.0.1,1";
                host.Context.DbNameToCreate = "POS_AZIENDA_1";
                host.Context.UserNameToCreateDb = "sa";
                host.Context.PasswordToCreateDb = "x";
                host.Run(new Due_AI_CheckPosDb(host.Context));
                Assert.True(host.HasError(40009));

                Due_AI_TestHost.Set("DUE|server", "127.0.0.1,1");
                host.Run(new Due_AI_ScriptSimulationWorkflow(host.Context));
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
                host.ServerFile("Repository/Demo/demos.xml",
                    "<Demos><Demo><Id>1</Id><Name>Ristorante</Name><FileName>ristorante.zip</FileName><DatabaseName>DD_DEMO</DatabaseName></Demo>" +
                    "<Demo><Id>2</Id><Name>Altrui</Name><Reseller>Altro</Reseller><FileName>altro.zip</FileName></Demo></Demos>");
                host.Zip("server/Repository/Demo/ristorante.zip", "DD_DEMO.bak");
                host.Answer = code => code == 30004;

                host.Run(new Due_AI_DemoManagementWorkflow(host.Context));

                Assert.Equal("Ristorante", host.Context.AvailableDemos.Single().Name);
                Assert.True(File.Exists(Path.Combine(host.Context.AvailableDemos[0].LocalFolderPath, "DD_DEMO.bak")));
                Assert.Equal(new[] { "Decompressione della demo", "Installazione della demo" }, host.StepsStarted.Skip(1));
                Assert.True(host.HasError(30002));
            }
        }

        [Fact]
        public void SqlServerAndPrerequisites_DownloadedAndUnpacked_UpToTheQuestionToRunTheirSetup()
        {
            using (var host = new Due_AI_TestHost())
            {
                host.Zip("server/Lookup/SqlServerSetup/sqlserver.zip", "setup.exe");
                host.Zip("server/Lookup/Prerequisites/prerequisiti.zip", "setup.exe");

                host.Run(new Due_AI_SqlServerDownloadInstallWorkflow(host.Context, SqlServerOperation.Install));
                host.Run(new Due_AI_PrerequisitesDownloadInstallWorkflow(host.Context));

                Assert.Equal(new[] { 60004, 50004 }, host.Questions.Select(q => q.Code));
                Assert.True(File.Exists(Path.Combine(host.Context.UpgradeHandler.SqlServerSetupDecompressedFolder, "setup.exe")));
                Assert.True(File.Exists(Path.Combine(host.Context.UpgradeHandler.PrerequisitesDecompressedFolder, "setup.exe")));
                Assert.DoesNotContain(host.StepsStarted, s => s.StartsWith("Installazione"));
                Assert.Empty(host.Errors);
                Assert.Equal("", Due_AI_TestHost.Get("ApplicationInstaller|SqlServerInstalled") ?? "");
            }
        }
    }
}
