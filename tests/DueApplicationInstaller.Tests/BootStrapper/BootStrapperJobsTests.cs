/*
 * Runs Due_BootStrapperWorkFlow jobs against a temporary PC: a per-test folder, seeded registry
 * values under HKCU, the real desktop, and an upgrade server on loopback serving that folder. The
 * static constructor runs once per process and emits the installer program, runs it and registers
 * the SQL Server manager. Each test instance then starts its own server, registers the managers
 * that point at it, and queues undo actions that Dispose runs in reverse. Run records the
 * workflow's messages, errors, questions and failed steps, and the assertions read those lists.
 * Registry, desktop, the managers pool and Program.ApplicationContext are shared state, which is
 * why the class sits in an xUnit collection whose tests do not run in parallel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using Due.ApplicationInfo;
using Due.ApplicationInstaller;
using Due.BootStrapper;
using Due.Data;
using Due.Errors;
using Due.Sys;
using Due.UpgradeServer.Proxy;
using Due.Utils;
using Ionic.Zip;
using Microsoft.Win32;
using Stubs.UpgradeServer;
using Xunit;

namespace DueApplicationInstaller.Tests.BootStrapper
{
    /// <summary>
    /// Each command-line job through Due_BootStrapperWorkFlow.Execute, with the switches parsed as Program.Main does:
    /// the PC's registry seeded here, the upgrade server stand-in on 127.0.0.1, no SQL Server (127.0.0.1,1), no
    /// licence, every question answered No. The program finds itself through the entry assembly: a stand-in
    /// "selvaRio Installer.exe" in the installer folder, whose Main writes its switches to a file.
    /// </summary>
    [Collection("Upgrade")]
    public class BootStrapperJobsTests : IDisposable
    {
        /// <summary>
        /// Port 1 on loopback with a one-second connect timeout, so every SQL connection fails
        /// quickly.
        /// </summary>
        private const string NO_SERVER = "Data Source=127.0.0.1,1;Connect Timeout=1;User ID=sa;Password=x";
        /// <summary>
        /// Static: one root per test process, with a fresh name on each run.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "due-bootstrapper-" + Guid.NewGuid().ToString("N"));
        private static readonly string InstallerFolder = Path.Combine(Root, "velrovel");
        private static readonly string RelaunchArgs = Path.Combine(Root, "relaunch-args.txt");
        private static readonly string Desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder under Root.
        /// </summary>
        private readonly string _case = Path.Combine(Root, Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Undo actions, run last-first. Example: the constructor seeds PrerequisitesInstalled
        /// "True" and records the earlier value P. A test then seeds it null and records "True". In
        /// reverse, "True" is set back, then P.
        /// </summary>
        private readonly List<Action> _restore = new List<Action>();
        private readonly UpgradeServerStub _stub;
        private readonly List<string> _messages = new List<string>();
        private readonly List<string> _errors = new List<string>();
        private readonly List<string> _questions = new List<string>();
        private readonly List<string> _failedSteps = new List<string>();

        static BootStrapperJobsTests()
        {
            // Runs the emitted program once in this domain. Its Main also writes RelaunchArgs,
            // which is why the relaunch test deletes that file before running.
            AppDomain.CurrentDomain.ExecuteAssembly(EmitInstaller());
            // once: its creation probes SQL Server
            Due_ManagersPool.AddManager(new Due_SqlServerInfoManager(new Due_SqlConnectionProvider(NO_SERVER), new Due_SqlConnectionProvider(NO_SERVER)));
            // Root, with the emitted program, is removed only when the domain unloads. Per-test
            // folders go in Dispose.
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(Root, true);
        }

        public BootStrapperJobsTests()
        {
            // The server serves _case/server. ServerFile and the Zip calls that write under that
            // path fill it, so each test starts with an empty Repository and Lookup.
            _stub = StandInFiles.StartUpgradeServer(Path.Combine(_case, "server"));

            // Calls go to UpgradeServer/ and downloads to Repository/, both on the server started
            // above.
            Due_ManagersPool.AddManager(new Due_UpgradeServerProxyManager { UpgradeServerUrl = _stub.BaseUrl + "UpgradeServer/", RepositoryUrl = _stub.BaseUrl + "Repository/" });
            Due_ManagersPool.AddManager(new Due_SoftwareInstanceInfoManager { WorkFolderPath = Path.Combine(_case, "work") });
            Due_ManagersPool.AddManager(new AutoDiscoveringSoftwareInfoManager { WorkFolderPath = Path.Combine(_case, "work") });
            Due_ManagersPool.AddManager(new Due_ConnectionManager(new Due_SqlConnectionProvider(NO_SERVER)));

            // The empty licence key gives a run with no licence. The two "True" values keep the
            // prerequisite and SQL Server questions out of most runs; tests that want those
            // questions seed them to null again.
            Seed(@"DUE", "LicenseKey", "");
            Seed(@"DUE", "server", null);
            Seed(@"DUE\NSIS", "InstallationDate", null);
            Seed("ApplicationInstaller", "PrerequisitesInstalled", "True");
            Seed("ApplicationInstaller", "UserSkippedSQLServerInstallation", "True");
            // This only queues removal of the updater shortcut the run may create, and only if it
            // did not exist before. It creates no file.
            DesktopFile(Program.UpdaterName + ".lnk");
        }

        public void Dispose()
        {
            _stub.Dispose();
            // Reversing first means later seeds are undone before earlier ones, restoring the
            // oldest values last.
            _restore.Reverse();
            _restore.ForEach(a => a());
            // Runs after the restores, which delete folders kept outside _case.
            Directory.Delete(_case, true);
        }

        #region the PC

        /// <summary>
        /// An empty program whose Main writes its switches to RelaunchArgs, with a file version: the installer, and
        /// the product's executable.
        /// </summary>
        private static string EmitInstaller()
        {
            Directory.CreateDirectory(InstallerFolder);
            var name = new AssemblyName("selvaRio Installer") { Version = new Version(18, 2, 0, 4) };
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, InstallerFolder);
            TypeBuilder type = assembly.DefineDynamicModule(name.Name + ".exe", name.Name + ".exe").DefineType("Program", TypeAttributes.Public);
            MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), new[] { typeof(string[]) });
            ILGenerator il = main.GetILGenerator();
            // Main's body is File.WriteAllLines(RelaunchArgs, args), with the path fixed when the
            // program is emitted.
            il.Emit(OpCodes.Ldstr, RelaunchArgs);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(File).GetMethod("WriteAllLines", new[] { typeof(string), typeof(string[]) }));
            il.Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            assembly.DefineVersionInfoResource();
            // A Save-only assembly cannot run from memory, so the saved file is what
            // ExecuteAssembly and Product use.
            assembly.Save(name.Name + ".exe");
            return Path.Combine(InstallerFolder, name.Name + ".exe");
        }

        /// <summary>
        /// A registry value under HKCU\Software\SELVARIO (null: none), put back as it was after the test.
        /// </summary>
        private void Seed(string section, string name, string value)
        {
            // The earlier value, or null if there was none, becomes the value the undo action
            // writes back.
            string previous = Due_SettingsUtils.GetConfigurationValueFromRegistry(section, name);
            SetValue(section, name, value);
            _restore.Add(() => SetValue(section, name, previous));
        }

        private static void SetValue(string section, string name, string value)
        {
            // null deletes the value. A missing key or value is ignored, since DeleteValue is
            // called with throwOnMissingValue false.
            if (value != null)
                Due_SettingsUtils.SetConfigurationValueFromRegistry(section, name, value);
            else
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SELVARIO\" + section, true))
                    if (key != null) key.DeleteValue(name, false);
        }

        /// <summary>
        /// The product installed in the folder given (its executable only), or set up there but not installed.
        /// </summary>
        private string Product(string folder, bool installed = true)
        {
            Directory.CreateDirectory(folder);
            // installed: false leaves the folder empty, but Install_Directory still points at it.
            if (installed)
                File.Copy(Path.Combine(InstallerFolder, "selvaRio Installer.exe"), Path.Combine(folder, "selvario.main.exe"));
            _restore.Add(() => { if (Directory.Exists(folder)) Directory.Delete(folder, true); });
            // For folder ".../DUE", the run's upgrades go in ".../DUE_Upgrades".
            _restore.Add(() => { if (Directory.Exists(folder + "_Upgrades")) Directory.Delete(folder + "_Upgrades", true); });
            Seed(@"DUE\NSIS", "Install_Directory", folder);
            return folder;
        }

        private string InstalledInPlace()
        {
            // The product sits inside the installer's own folder, under a unique name so that
            // products from separate tests don't collide there.
            return Product(Path.Combine(InstallerFolder, "DUE-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// A file on the desktop, removed after the test.
        /// </summary>
        private string DesktopFile(string name)
        {
            string path = Path.Combine(Desktop, name);
            // Checked now, so a file that was already on the desktop is kept after the test.
            bool existed = File.Exists(path);
            _restore.Add(() => { if (!existed && File.Exists(path)) File.Delete(path); });
            return path;
        }

        private string ServerFile(string relativePath, string content = "x")
        {
            return StandInFiles.WriteFile(Path.Combine(_case, "server", relativePath), content);
        }

        #endregion

        private Due_BootStrapperWorkFlow Run(params string[] args)
        {
            var workflow = new Due_BootStrapperWorkFlow();
            // Info and Warning both go to _messages, recorded as "Title: Description".
            workflow.Info = (s, e) => _messages.Add(e.Title + ": " + e.Description);
            workflow.Warning = (s, e) => _messages.Add(e.Title + ": " + e.Description);
            workflow.Error = (s, e) => _errors.Add(e.Title + ": " + e.Description);
            // Only the title is recorded and UserFeedback is left untouched. The SQL Server test
            // further down sets it to true instead.
            workflow.UserActionRequested = (s, e) => _questions.Add(e.Title);
            // Only failed steps are recorded.
            workflow.StepCompleted = (s, e) => { if (!e.Step.Outcome) _failedSteps.Add(e.Step.Name); };
            workflow.Execute(Program.ParseArguments(args));
            return workflow;
        }

        private void AssertNoUnexpectedError()
        {
            // Errors the workflow handles have other titles and are allowed through.
            Assert.DoesNotContain(_errors, e => e.StartsWith("Errore imprevisto"));
        }

        [Fact]
        public void PlainStart_FromAnotherFolder_DeploysTheInstallerWithItsSettings_AndRelaunchesItThereWithItsSwitches()
        {
            // The product is in _case/selvario/DUE, so the installer's new folder is
            // _case/selvario, away from InstallerFolder.
            string installerFolder = Path.GetDirectoryName(Product(Path.Combine(_case, "selvario", "DUE")));
            string settings = StandInFiles.WriteFile(Path.Combine(InstallerFolder, "selvaRio Installer.exe.config"), "<configuration />");
            _restore.Add(() => File.Delete(settings));
            File.WriteAllText(DesktopFile("selvaRio Bootstrapper.exe"), "x");
            // Deleted so that the wait below sees only the relaunched program's write.
            File.Delete(RelaunchArgs);

            Run("/spc=1");

            Assert.True(File.Exists(Path.Combine(installerFolder, "selvaRio Installer.exe")));
            Assert.Equal("<configuration />", File.ReadAllText(Path.Combine(installerFolder, "selvaRio Installer.exe.config")));
            Assert.True(Due_FileSystemUtils.ExistShortcutInDesktop(Program.UpdaterName));
            Assert.False(File.Exists(Path.Combine(Desktop, "selvaRio Bootstrapper.exe")));
            // Polls for up to 300 × 100 ms = 30 s.
            for (int i = 0; i < 300 && !File.Exists(RelaunchArgs); i++) Thread.Sleep(100);
            Assert.Equal(new[] { "/spc=1" }, File.ReadAllLines(RelaunchArgs));
        }

        [Fact]
        public void PlainStart_InTheInstallerFolder_TidiesTheDesktop_ChecksHealth_DownloadsSideTools_AndFindsNoLicence()
        {
            string product = InstalledInPlace();
            File.WriteAllText(DesktopFile("Due Update.exe"), "x");
            DesktopFile("Due Update.lnk");
            // Registers a shortcut to an old updater path, which the run is expected to remove.
            Due_FileSystemUtils.CreateApplicationShortcutInDesktop("Due Update", "/old/Due Update.exe");
            ServerFile("Repository/Support/assistenza.exe");
            // Cleared so that the value written by the run can be seen.
            Seed("ApplicationInstaller", "NomeSoftwareAssistenza", null);
            StandInFiles.Zip(Path.Combine(_case, "server/Repository/FE/18/FatturaElettronica18_v1.2.zip"), "fe.dll");
            StandInFiles.Zip(Path.Combine(_case, "server/Repository/selvarioNews/selvarioNews_v1.0.zip"), "news.txt");
            // The news tool unpacks into the shared InstallerFolder, so it is removed after the
            // test.
            _restore.Add(() => Directory.Delete(Path.Combine(InstallerFolder, "selvarioNews"), true));

            Due_BootStrapperWorkFlow workflow = Run();

            Assert.True(workflow.Completed);
            AssertNoUnexpectedError();
            Assert.False(File.Exists(Path.Combine(Desktop, "Due Update.exe")));
            Assert.False(Due_FileSystemUtils.ExistShortcutInDesktop("Due Update"));
            Assert.True(File.Exists(Path.Combine(product, "assistenza.exe")));
            Assert.Equal("assistenza.exe", Due_SettingsUtils.GetConfigurationValueFromRegistry("ApplicationInstaller", "NomeSoftwareAssistenza"));
            Assert.True(File.Exists(Path.Combine(product, "Lib", "Net", "DueFatturaElettronica", "fe.dll")));
            Assert.True(File.Exists(Path.Combine(InstallerFolder, "selvarioNews", "news.txt")));
            Assert.Contains("Ricerca aggiornamenti: Non è stata trovata una licenza valida", _messages);
        }

        [Fact]
        public void NotInstalled_PrerequisitesSqlServerAndFullSetupDeclined()
        {
            Product(Path.Combine(_case, "selvario", "DUE"), installed: false);
            Seed("ApplicationInstaller", "PrerequisitesInstalled", null);
            Seed("ApplicationInstaller", "UserSkippedSQLServerInstallation", null);
            StandInFiles.Zip(Path.Combine(_case, "server/Lookup/Prerequisites/prerequisiti.zip"), "setup.exe");

            // The first run asks only about prerequisites. With no answer given, they stay
            // uninstalled.
            Run();
            Assert.Equal(new[] { "Installazione dei prerequisiti" }, _questions);
            Assert.Null(Due_SettingsUtils.GetConfigurationValueFromRegistry("ApplicationInstaller", "PrerequisitesInstalled"));

            // SetValue rather than Seed, because the Seed above already queued the undo action.
            SetValue("ApplicationInstaller", "PrerequisitesInstalled", "True");
            Due_BootStrapperWorkFlow workflow = Run();

            Assert.True(workflow.Completed);
            AssertNoUnexpectedError();
            // _questions keeps the first run's question, followed by the second run's two.
            Assert.Equal(new[] { "Installazione dei prerequisiti", "Installazione del database", "Installazione del software" }, _questions);
            Assert.Equal("True", Due_SettingsUtils.GetConfigurationValueFromRegistry("ApplicationInstaller", "UserSkippedSQLServerInstallation"));
        }

        [Fact]
        public void LocalPackage_IsCheckedUnpackedAndInstalled()
        {
            string product = InstalledInPlace();
            string package = StandInFiles.Zip(Path.Combine(_case, "aggiornamento.zip"), "ReadMe.txt", "selvario.main.exe", "setup.update");
            Due_BootStrapperWorkFlow workflow;
            // Program.ApplicationContext is a static property, set by reflection for this run and
            // cleared in finally even if Run throws.
            PropertyInfo applicationContext = typeof(Program).GetProperty("ApplicationContext");
            using (var context = new Due_AI_ApplicationContext(new Hashtable()))
            {
                applicationContext.SetValue(null, context);
                try
                {
                    workflow = Run("/upp=" + package);
                }
                finally
                {
                    applicationContext.SetValue(null, null);
                }
            }

            AssertNoUnexpectedError();
            // The package is unpacked under product_Upgrades, in a folder for version 18.2.0.5.
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(product + "_Upgrades", "18.2.0.5"), "ReadMe.txt", SearchOption.AllDirectories));
            Assert.Equal(new[] { "Installazione aggiornamento" }, _questions); // the backup, declined
            Assert.DoesNotContain("Analisi dell'aggiornamento", _failedSteps);
            Assert.Equal(Path.Combine(product + "_Upgrades", "18.2.0.5", "update", "setup.update"), workflow.Context.UpgradeHandler.GetActualUpdateInstallerPath());
            Assert.Contains("Installazione dell'aggiornamento", _failedSteps); // its installer is no program
        }

        [Theory]
        [InlineData("/dbUpd=1 /dbType=Company", "001_CMP_prova.sql")]
        [InlineData("/checkPosDb=1", "creazione del database")]
        public void DatabaseJobs_WithNoServer_EndInTheHandledError(string job, string error)
        {
            // The script sits in the update folder of the installed version, 18.2.0.4.
            string scripts = Directory.CreateDirectory(Path.Combine(InstalledInPlace() + "_Upgrades", "18.2.0.4", "update", "scripts")).FullName;
            File.WriteAllText(Path.Combine(scripts, "001_CMP_prova.sql"), "SELECT 1");

            // The job's switches are split into separate arguments, followed by connection
            // switches for the unreachable server.
            Due_BootStrapperWorkFlow workflow = Run(job.Split(' ').Concat(new[] { "/server=127.0.0.1,1", "/dbName=DD_PROVA", "/userName=sa", "/password=x" }).ToArray());

            Assert.True(workflow.Completed);
            AssertNoUnexpectedError();
            Assert.Contains(_errors, e => e.Contains(error));
        }

        [Fact]
        public void DatabaseUpdate_WithoutItsType_IsReportedAndTheRunCompletes()
        {
            InstalledInPlace();

            Due_BootStrapperWorkFlow workflow = Run("/dbUpd=1", "/server=127.0.0.1,1");

            Assert.True(workflow.Completed);
            Assert.Contains(_errors, e => e.Contains("dbType"));
        }

        [Fact]
        public void CreateDbIfNeeded_WithNoServer_StopsTheRun()
        {
            Product(Path.Combine(_case, "selvario", "DUE"), installed: false);
            Seed("ApplicationInstaller", "PrerequisitesInstalled", null);

            // No questions are asked even though PrerequisitesInstalled was cleared, and the run
            // does not complete.
            Due_BootStrapperWorkFlow workflow = Run("/CreateDbIfNeeded=1", "/server=127.0.0.1,1", "/dbName=POS_PROVA", "/userName=sa", "/password=x");

            Assert.False(workflow.Completed);
            AssertNoUnexpectedError();
            Assert.Empty(_questions);
        }

        [Fact]
        public void BinariesUpdate_WithNothingDownloaded_FindsNoUpdate()
        {
            InstalledInPlace();

            Due_BootStrapperWorkFlow workflow = Run("/binUpd=1");

            Assert.True(workflow.Completed);
            Assert.Contains(_messages, m => m.StartsWith("Nessun aggiornamento trovato."));
        }

        [Fact]
        public void Demo_OffersTheDemosOfTheRepository()
        {
            InstalledInPlace();
            // A single demo in the repository's list leads to a single question.
            ServerFile("Repository/Demo/demos.xml",
                "<Demos><Demo><Id>1</Id><ApplicationId>3</ApplicationId><Name>Ristorante</Name><FileName>ristorante.zip</FileName></Demo></Demos>");

            Due_BootStrapperWorkFlow workflow = Run("/demo=1");

            Assert.True(workflow.Completed);
            AssertNoUnexpectedError();
            Assert.Equal(new[] { "Gestione delle demo" }, _questions);
        }

        [Fact]
        public void ScheduledInstallation_OfTheVersionAlreadyInstalled_IsRevoked()
        {
            string product = InstalledInPlace();
            Directory.CreateDirectory(Path.Combine(product + "_Upgrades", "18.2.0.4"));
            // A scheduled date in the past for a version whose upgrades folder already exists.
            // SetValue is enough because the constructor's Seed restores the value.
            SetValue(@"DUE\NSIS", "InstallationDate", DateTime.Now.AddDays(-1).ToString());

            Due_BootStrapperWorkFlow workflow = Run();

            Assert.True(workflow.Completed);
            AssertNoUnexpectedError();
            Assert.Null(Due_SettingsUtils.GetNSISValueFromRegistry("DUE", "InstallationDate"));
            Assert.Empty(_questions);
        }

        [Fact]
        public void LocalPackage_Installed_AlignsTheCompanyCopies_NotTheUpgradesFolder()
        {
            string product = InstalledInPlace();
            string package = StandInFiles.Zip(Path.Combine(_case, "aggiornamento.zip"), "ReadMe.txt");
            using (ZipFile zip = ZipFile.Read(package))
            {
                // A program as the package's installer, so the install step can run it.
                zip.AddEntry("setup update.exe", File.ReadAllBytes(Path.Combine(InstallerFolder, "selvaRio Installer.exe")));
                zip.Save();
            }
            Directory.CreateDirectory(product + "_AZ2");
            PropertyInfo applicationContext = typeof(Program).GetProperty("ApplicationContext");
            var context = new Due_AI_ApplicationContext(new Hashtable());
            applicationContext.SetValue(null, context);
            // The context stays set until Dispose, where it is cleared and then disposed.
            _restore.Add(() => { applicationContext.SetValue(null, null); context.Dispose(); });

            Run("/upp=" + package);

            AssertNoUnexpectedError();
            Assert.True(File.Exists(Path.Combine(product + "_AZ2", "selvario.main.exe")));
            Assert.False(File.Exists(Path.Combine(product + "_Upgrades", "selvario.main.exe")));
        }

        [Fact]
        public void NotInstalled_SqlServerAccepted_WithNoSetupOffered_EndsWithNothingToInstall()
        {
            Product(Path.Combine(_case, "selvario", "DUE"), installed: false);
            Seed("ApplicationInstaller", "UserSkippedSQLServerInstallation", null);
            // Built here instead of through Run so that every question is answered yes.
            var workflow = new Due_BootStrapperWorkFlow();
            workflow.Info = (s, e) => _messages.Add(e.Title + ": " + e.Description);
            workflow.Error = (s, e) => _errors.Add(e.Title + ": " + e.Description);
            workflow.UserActionRequested = (s, e) => e.UserFeedback = true;

            workflow.Execute(Program.ParseArguments(new string[0]));

            // Stricter than AssertNoUnexpectedError: no error of any kind.
            Assert.Empty(_errors);
            Assert.Contains("Installazione del database: Non c'è un'installazione di SQL Server da eseguire.", _messages);
        }

        [Fact]
        public void ErrorReport_IsSentOnAThreadTheProgramWaitsForBeforeItEnds()
        {
            bool? background = null;
            using (var sent = new ManualResetEventSlim())
            {
                // The callback records whether the sending thread is a background thread, then
                // releases the wait.
                new Due_ErrorsManager().ReportErrorAsync(new Due_ErrorReport { Id = 40000 }, (s, e) => { background = Thread.CurrentThread.IsBackground; sent.Set(); });
                Assert.True(sent.Wait(30000));
            }

            // false means a foreground thread, which keeps the process alive until the report is
            // sent.
            Assert.False(background);
            // The server saves each ReportError body as a file under its ErrorReports folder.
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(_case, "server", "ErrorReports")));
        }
    }
}
