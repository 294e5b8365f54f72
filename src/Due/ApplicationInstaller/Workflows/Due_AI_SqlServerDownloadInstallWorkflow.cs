using Due.ApplicationInstaller.Steps;
using Due.BootStrapper;
using log4net;

namespace Due.ApplicationInstaller.Workflows
{
    /// <summary>
    /// Downloads (or takes from a local package) the SQL Server setup, unpacks it and, if the user
    /// agrees, runs it, records the installation in the registry and offers to restart the PC.
    /// </summary>
    public class Due_AI_SqlServerDownloadInstallWorkflow : Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_SqlServerDownloadInstallWorkflow));

        private readonly SqlServerOperation _operation;
        private readonly string _localPackagePath;

        public Due_AI_SqlServerDownloadInstallWorkflow(Due_AI_IContext context, SqlServerOperation operation) : this(context, operation, null) { }

        public Due_AI_SqlServerDownloadInstallWorkflow(Due_AI_IContext context, SqlServerOperation operation, string localPackagePath) : base(context)
        {
            _operation = operation;
            _localPackagePath = localPackagePath;
        }

        public override void Execute()
        {
            _log.InfoFormat("Started ({0})", _operation);
            string title = _operation == SqlServerOperation.Install ? "Installazione del database" : "Aggiornamento del database";
            Due_UpgradeHandler handler = _context.UpgradeHandler;

            OnInfo(60001, title, "Preparazione dell'installazione di SQL Server in corso...");
            if (!ExecuteStep(new Due_AI_UpgradeHandlerOperation(_context, "Download di SQL Server", "Si è verificato un problema durante il download di SQL Server.",
                h => { if (_localPackagePath == null) handler.DownloadSqlServerSetup(h); else handler.PrepareLocalSqlServerSetupPackage(_localPackagePath); }), 60002, title)) return;
            if (handler.DownloadedSqlServerSetupFileName == null)
            {
                OnInfo(60007, title, "Non c'è un'installazione di SQL Server da eseguire.");
                return;
            }
            if (!ExecuteStep(new Due_AI_UpgradeHandlerOperation(_context, "Decompressione di SQL Server", "Si è verificato un problema durante la decompressione di SQL Server.",
                h => handler.DecompressSqlServerSetup()), 60003, title)) return;

            if (!OnUserActionRequested(60004, title, "Verrà ora avviata l'installazione di SQL Server. Seguire le indicazioni della procedura guidata.\n\nProcedere?"))
            {
                _log.Info("User didn't want to run SQL Server setup.");
                return;
            }
            if (!ExecuteStep(new Due_AI_RunSetup(_context, "Installazione di SQL Server", () => Due_AI_RunSetup.FindSetup(handler.SqlServerSetupDecompressedFolder)), 60005, title)) return;

            // An update replaces the old instance: its removal is recorded too.
            if (_operation == SqlServerOperation.Update && !ExecuteStep(new Due_AI_SetRegistrySqlServerUninstalled(_context), 60006, title)) return;
            if (!ExecuteStep(new Due_AI_SetRegistrySqlServerInstalled(_context), 60006, title)) return;

            OnInfo(60007, title, "Installazione di SQL Server completata.");
            OfferReboot(60008, title);
        }
    }
}
