using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Due.ApplicationInfo;
using Due.ApplicationInstaller;
using Due.ApplicationInstaller.Windows.Forms;
using Due.BootStrapper;
using Due.Compression;
using Due.Data;
using Due.Events;
using Due.Sys;
using Due.UpgradeServer.Proxy;
using Due.Utils;
using Stubs.UpgradeServer;

namespace DueApplicationInstaller.Tests.Workflows
{
    /// <summary>
    /// The product "installed" in a temp folder (NSIS Install_Directory, its executable a copy of the
    /// installer), the upgrade server stand-in on 127.0.0.1, the managers in the pool and a context built as
    /// the BootStrapper builds it, with its messages recorded and its questions answered by Answer.
    /// </summary>
    internal sealed class Due_AI_TestHost : IDisposable
    {
        private static readonly string[] TOUCHED = { @"DUE\NSIS|Install_Directory", @"DUE\NSIS|InstallationDate", "DUE|server", "DUE|Reseller",
            "ApplicationInstaller|NomeSoftwareAssistenza", "ApplicationInstaller|SqlServerInstalled", "ApplicationInstaller|PrerequisitesInstalled" };

        private readonly Dictionary<string, string> _previous = TOUCHED.ToDictionary(k => k, k => Get(k));
        private readonly UpgradeServerStub _stub;

        public readonly string Root = Path.Combine(Path.GetTempPath(), "due-ai-" + Guid.NewGuid().ToString("N"));
        public readonly string InstallDir;
        public readonly List<Due_MessageEventArgs> Infos = new List<Due_MessageEventArgs>();
        public readonly List<Due_ErrorMessageEventArgs> Errors = new List<Due_ErrorMessageEventArgs>();
        public readonly List<Due_UserActionEventArgs<bool>> Questions = new List<Due_UserActionEventArgs<bool>>();
        public readonly List<string> Progress = new List<string>();
        public readonly List<string> StepsStarted = new List<string>();
        public Func<int, bool> Answer = code => false;
        public int DialogsClosed;

        public Due_AI_TestHost(bool online = true, string dbToUpdateConnStr = null, Due_UpgradeHandler.DbType? dbType = null)
        {
            InstallDir = Directory.CreateDirectory(Path.Combine(Root, "selvario", "DUE")).FullName;
            File.Copy(typeof(Program).Assembly.Location, Path.Combine(InstallDir, "selvario.main.exe"));
            Set(@"DUE\NSIS|Install_Directory", InstallDir);
            Set(@"DUE\NSIS|InstallationDate", "");
            Set("DUE|server", "");

            _stub = StandInFiles.StartUpgradeServer(Path.Combine(Root, "server"));
            Due_ManagersPool.AddManager(new Due_UpgradeServerProxyManager
            {
                UpgradeServerUrl = online ? _stub.BaseUrl + "UpgradeServer/" : "http://127.0.0.1:1/",
                RepositoryUrl = _stub.BaseUrl + "Repository/",
            });
            Due_ManagersPool.AddManager(new AutoDiscoveringSoftwareInfoManager { WorkFolderPath = Path.Combine(Root, "work") });
            Due_ManagersPool.AddManager(new Due_SoftwareInstanceInfoManager { WorkFolderPath = Path.Combine(Root, "work") });
            Due_ManagersPool.AddManager(new Due_ConnectionManager(new Due_SqlRegistryCurrentApplicationInstanceConnectionProvider("DUE")));

            Context = new Due_AI_Context(
                new Due_UpgradeHandler(),
                Due_ManagersPool.GetManager<Due_ConnectionManager>(),
                Due_ManagersPool.GetManager<Due_SqlServerBackupRestoreManager>(),
                Due_ManagersPool.GetManager<Due_SqlScriptsManager>(),
                Due_ManagersPool.GetManager<Due_CompressionManager>(),
                Due_ManagersPool.GetManager<Due_SoftwareInstanceInfoManager>(),
                Due_ManagersPool.GetManager<AutoDiscoveringSoftwareInfoManager>(),
                false, new System.Text.RegularExpressions.Regex[0], new System.Text.RegularExpressions.Regex[0], "DD_%",
                dbToUpdateConnStr, dbType, null);
            Context.Info = (s, e) => Infos.Add(e);
            Context.Error = (s, e) => Errors.Add(e);
            Context.UserActionRequested = (s, e) => { Questions.Add(e); e.UserFeedback = Answer(e.Code); };
            Context.StepStarted = (s, e) => StepsStarted.Add(e.Step.Name);
            Context.NewMultiStepAction = (s, e) => Progress.Clear();
            Context.ReportProgress = (s, e) => Progress.Add(e.Title + ": " + e.Description);

            // The application context of the program, without its tray icon and message loop.
            var application = (Due_AI_ApplicationContext)FormatterServices.GetUninitializedObject(typeof(Due_AI_ApplicationContext));
            typeof(Due_AI_ApplicationContext).GetField("_processStatusForm", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(application, new Due_FrmProcessStatus());
            typeof(Program).GetProperty("ApplicationContext").SetValue(null, application);
        }

        public Due_AI_IContext Context { get; private set; }

        public string UpgradesDir
        {
            get { return InstallDir + "_Upgrades"; }
        }

        public bool HasError(int code)
        {
            return Errors.Any(e => e.Code == code);
        }

        /// <summary>
        /// Runs the workflow, closing the message boxes it shows.
        /// </summary>
        public void Run(Due_AI_AWokflow workflow)
        {
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !(f is Due_FrmProcessStatus)).ToList())
                    {
                        form.Close();
                        DialogsClosed++;
                    }
                };
                timer.Start();
                workflow.Execute();
            }
        }

        public string ServerFile(string relativePath, string content = "x")
        {
            return StandInFiles.WriteFile(Path.Combine(Root, "server", relativePath), content);
        }

        public string Zip(string relativePath, params string[] entries)
        {
            return StandInFiles.Zip(Path.Combine(Root, relativePath), entries);
        }

        public static string Get(string sectionAndKey)
        {
            string[] parts = sectionAndKey.Split('|');
            return Due_SettingsUtils.GetConfigurationValueFromRegistry(parts[0], parts[1]);
        }

        public static void Set(string sectionAndKey, string value)
        {
            string[] parts = sectionAndKey.Split('|');
            Due_SettingsUtils.SetConfigurationValueFromRegistry(parts[0], parts[1], value);
        }

        public void Dispose()
        {
            typeof(Program).GetProperty("ApplicationContext").SetValue(null, null);
            _stub.Dispose();
            foreach (var previous in _previous)
                Set(previous.Key, previous.Value ?? "");
            Directory.Delete(Root, true);
        }
    }
}
