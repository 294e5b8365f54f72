using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Due.ApplicationInfo;
using Due.BootStrapper;
using Due.Compression;
using Due.Data;
using Due.DemoManagement;
using Due.Events;
using Due.Sys;

namespace Due.ApplicationInstaller
{
    /// <summary>
    /// Shared state of an installer run: managers, values handed from step to step, and the
    /// handlers through which workflows and steps report to the BootStrapper.
    /// </summary>
    public interface Due_AI_IContext
    {
        #region Managers

        Due_UpgradeHandler UpgradeHandler { get; }
        Due_ConnectionManager ConnectionManager { get; }
        Due_SqlServerBackupRestoreManager BackupRestoreManager { get; }
        Due_SqlScriptsManager SqlScriptsManager { get; }
        Due_CompressionManager CompressionManager { get; }
        Due_SoftwareInstanceInfoManager SoftwareInstanceInfoManager { get; }
        AutoDiscoveringSoftwareInfoManager DueInfoManager { get; }
        Due_SqlServerInfoManager SqlServerInfoManager { get; }

        #endregion

        #region Settings

        FileInfo ProductExecutableFile { get; }
        string DueProcessName { get; }
        bool IsCurrentPcTheCompanyDatabasesServer { get; }
        Regex[] DirectoriesNotBackupedRegex { get; }
        Regex[] FilesNotBackupedRegex { get; }
        string BackupDatabasesPattern { get; }

        #endregion

        #region Values handed between steps

        List<string> ClonedDatabases { get; set; }
        string TargetInstanceName { get; set; }
        string DbNameToCreate { get; set; }
        string UserNameToCreateDb { get; set; }
        string PasswordToCreateDb { get; set; }
        string DatabaseToUpdateConnStr { get; set; }
        Due_UpgradeHandler.DbType? TypeOfDatabaseToUpdate { get; set; }
        DateTime? InstallationDate { get; set; }
        bool UpdateFound { get; set; }
        bool DownloadPerformed { get; set; }
        bool SimulationOutcome { get; set; }
        bool SilentInstallation { get; set; }
        bool IsAlwaysBackup { get; set; }
        bool IsCloseAllProcessAutomatic { get; set; }
        bool IsInstallationOk { get; set; }
        List<Demo> AvailableDemos { get; set; }
        int IdDelSoftwareDaInstallare { get; set; }
        string NomeDelSoftwareDaInstallare { get; set; }
        string VersioneDelSoftwareDaInstallare { get; set; }
        bool WantToInstallDemo { get; set; }

        #endregion

        #region Methods

        string GetCurrentSoftwareVersion();
        bool HasChangedExeName();
        bool IsCompanyDbServerConfigured();
        bool CanConnectToCompanyDbServer();
        void ConnectToCompanyDbServer();

        string GetNomeSoftwareAssistenza();
        void InserisciNomeSoftwareAssistenza(string nome);
        string GetNomeFramework48();
        void InserisciNomeFramework48(string nome);
        string GetNomeFiles2bitNews();
        void InserisciFile2bitNews(string nome);
        string GetNomeFiles2bitRustDesk();
        void InserisciFileRustDesk(string nome);
        string GetNomeFilesFE();
        void InserisciFilesFE(string nome);

        List<OutOfSpaceTable> AlertTableOutOfSpace();
        List<OutOfSpaceDB> AlertDBOutOfSpace();

        #endregion

        #region Handlers (assigned by the BootStrapper)

        EventHandler<Due_UserActionEventArgs<bool>> UserActionRequested { get; set; }
        EventHandler<Due_MessageEventArgs> Info { get; set; }
        EventHandler<Due_MessageEventArgs> Warning { get; set; }
        EventHandler<Due_ErrorMessageEventArgs> Error { get; set; }
        EventHandler<Due_AI_StepEventArgs> StepStarted { get; set; }
        EventHandler<Due_AI_StepEventArgs> StepCompleted { get; set; }
        EventHandler<Due_MessageEventArgs> NewMultiStepAction { get; set; }
        EventHandler<Due_MessageEventArgs> ReportProgress { get; set; }
        EventHandler<Due_EventArgs> MultiStepActionCompletion { get; set; }
        EventHandler<Due_AI_ProgressChangedEventArgs> ActiveStepProgressChanged { get; set; }
        EventHandler<Due_FileSelectionRequestedEventArgs> FileSelectionRequested { get; set; }

        #endregion
    }
}
