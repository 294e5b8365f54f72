/*
 * Builds the environment the workflow tests run in and undoes it on Dispose. It saves the registry
 * values listed in TOUCHED, puts a copy of the assembly that defines Program in a temp install
 * folder under the main executable's name, starts the upgrade server stub, adds managers to the
 * shared pool and builds a Due_AI_Context from pooled managers. The context's Error,
 * UserActionRequested and StepStarted callbacks fill the public lists, and questions get their
 * answer from Answer. Program's ApplicationContext is set by reflection and cleared first in
 * Dispose, which then stops the stub, restores the saved values and deletes the temp tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Due.ApplicationInfo;
using Due.ApplicationInstaller;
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
    /// installer), the upgrade server stand-in on 127.0.0.1, the managers in the pool, the application context
    /// as Program creates it and a context built as the BootStrapper builds it, with its messages recorded and
    /// its questions answered by Answer. No test shows a dialog: its message loop would start the context's run.
    /// </summary>
    internal sealed class Due_AI_TestHost : IDisposable
    {
        /// <summary>
        /// Each entry is "section|key", split at '|' by Get and Set: @"DUE\NSIS|Install_Directory"
        /// gives section DUE\NSIS and key Install_Directory.
        /// </summary>
        private static readonly string[] TOUCHED = { @"DUE\NSIS|Install_Directory", @"DUE\NSIS|InstallationDate", "DUE|server", "DUE|Reseller",
            "ApplicationInstaller|SqlServerInstalled" };

        /// <summary>
        /// Field initializers run before the constructor changes anything, so these are the earlier
        /// values; a null is kept and restored as an empty string.
        /// </summary>
        private readonly Dictionary<string, string> _previous = TOUCHED.ToDictionary(k => k, k => Get(k));
        private readonly UpgradeServerStub _stub;
        private readonly Due_AI_ApplicationContext _application;

        public readonly string Root = Path.Combine(Path.GetTempPath(), "due-ai-" + Guid.NewGuid().ToString("N"));
        public readonly string InstallDir;
        public readonly List<Due_ErrorMessageEventArgs> Errors = new List<Due_ErrorMessageEventArgs>();
        public readonly List<Due_UserActionEventArgs<bool>> Questions = new List<Due_UserActionEventArgs<bool>>();
        public readonly List<string> StepsStarted = new List<string>();
        /// <summary>
        /// Says no to every code unless a test replaces it before running a workflow; code =&gt;
        /// code == 30004 agrees to that one question only.
        /// </summary>
        public Func<int, bool> Answer = code => false;

        public Due_AI_TestHost()
        {
            InstallDir = Directory.CreateDirectory(Path.Combine(Root, "selvario", "DUE")).FullName;
            File.Copy(typeof(Program).Assembly.Location, Path.Combine(InstallDir, "selvario.main.exe"));
            Set(@"DUE\NSIS|Install_Directory", InstallDir);
            // Blanked so no earlier value leaks into a test; tests that need a server set one
            // themselves.
            Set(@"DUE\NSIS|InstallationDate", "");
            Set("DUE|server", "");

            _stub = StandInFiles.StartUpgradeServer(Path.Combine(Root, "server"));
            Due_ManagersPool.AddManager(new Due_UpgradeServerProxyManager
            {
                UpgradeServerUrl = _stub.BaseUrl + "UpgradeServer/",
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
                null, null, null);
            Context.Error = (s, e) => Errors.Add(e);
            // The question is recorded before the answer is set, so a test sees every question,
            // including those answered no.
            Context.UserActionRequested = (s, e) => { Questions.Add(e); e.UserFeedback = Answer(e.Code); };
            Context.StepStarted = (s, e) => StepsStarted.Add(e.Step.Name);

            _application = new Due_AI_ApplicationContext(new Hashtable());
            // The null target is there because the property is static; Dispose sets it back to
            // null.
            typeof(Program).GetProperty("ApplicationContext").SetValue(null, _application);
        }

        public Due_AI_IContext Context { get; private set; }

        public string UpgradesDir
        {
            // For ".../selvario/DUE" this gives ".../selvario/DUE_Upgrades", next to the install
            // folder, not inside it.
            get { return InstallDir + "_Upgrades"; }
        }

        public bool HasError(int code)
        {
            // True if any recorded error has the code; repeated errors with one code are fine.
            return Errors.Any(e => e.Code == code);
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
            // Only the first two parts are used; a string with no '|' makes parts[1] throw
            // IndexOutOfRangeException.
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
            // The property is cleared before the application context is disposed, so Program never
            // holds a disposed object.
            typeof(Program).GetProperty("ApplicationContext").SetValue(null, null);
            _application.Dispose();
            _stub.Dispose();
            foreach (var previous in _previous)
                Set(previous.Key, previous.Value ?? "");
            Directory.Delete(Root, true);
        }
    }
}
