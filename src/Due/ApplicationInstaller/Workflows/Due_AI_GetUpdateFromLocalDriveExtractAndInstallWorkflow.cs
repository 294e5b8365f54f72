using Due.ApplicationInstaller.Steps;
using Due.BootStrapper;
using log4net;

namespace Due.ApplicationInstaller.Workflows
{
    /// <summary>
    /// Installs an update from a package chosen by the user: checks it, reads its version, unpacks
    /// it into the updates folder and installs it.
    /// </summary>
    public class Due_AI_GetUpdateFromLocalDriveExtractAndInstallWorkflow : Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_GetUpdateFromLocalDriveExtractAndInstallWorkflow));

        private const string TITLE = "Installazione aggiornamento Drag&Drop";

        private readonly string _updatePackagePath;

        public Due_AI_GetUpdateFromLocalDriveExtractAndInstallWorkflow(Due_AI_IContext context, string updatePackagePath) : base(context)
        {
            _updatePackagePath = updatePackagePath;
        }

        /// <summary>
        /// Whether the database scripts are rehearsed on copies of the databases before installing.
        /// </summary>
        protected virtual bool SimulateScripts
        {
            get { return false; }
        }

        public override void Execute()
        {
            _log.InfoFormat("Started with package '{0}'", _updatePackagePath);
            Due_UpgradeHandler handler = _context.UpgradeHandler;

            OnInfo(371276, TITLE, "Analisi del pacchetto di aggiornamento in corso...");
            if (!ExecuteStep(new Due_AI_UpgradeHandlerOperation(_context, "Analisi dell'aggiornamento", "Il pacchetto di aggiornamento non è valido.",
                h =>
                {
                    handler.CopyManualUpdatePackageToTempFile(_updatePackagePath);
                    handler.AnalyzeManualProductUpdatePackageValidity();
                    handler.ReadManualProductUpdatePackageDestinationVersion();
                }), 371277, TITLE)) return;
            if (!ExecuteStep(new Due_AI_PrepareManualUpdatePackage(_context), 371278, TITLE)) return;

            if (SimulateScripts)
            {
                new Due_AI_ScriptSimulationWorkflow(_context).Execute();
                if (!_context.SimulationOutcome) return;
            }

            new Due_AI_UpdateInstallWorkflow(_context).Execute();
        }
    }
}
