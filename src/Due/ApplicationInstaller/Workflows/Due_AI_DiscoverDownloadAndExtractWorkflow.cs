using Due.ApplicationInstaller.Steps;
using Due.BootStrapper;
using log4net;

namespace Due.ApplicationInstaller.Workflows
{
    /// <summary>
    /// Asks the upgrade server for an update, downloads it and unpacks it, setting UpdateFound and
    /// DownloadPerformed. As a simple update (no script simulation to follow) it then offers to
    /// install it, unless its installation is scheduled for a date.
    /// </summary>
    public class Due_AI_DiscoverDownloadAndExtractWorkflow : Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_DiscoverDownloadAndExtractWorkflow));

        private const string TITLE = "Ricerca aggiornamenti";

        private readonly bool _simpleUpdate;

        public Due_AI_DiscoverDownloadAndExtractWorkflow(Due_AI_IContext context, bool simpleUpdate) : base(context)
        {
            _simpleUpdate = simpleUpdate;
        }

        public override void Execute()
        {
            _log.Info("Started");
            _context.UpdateFound = false;
            _context.DownloadPerformed = false;

            OnInfo(10001, TITLE, "Verifica della disponibilità di aggiornamenti in corso...");
            if (!ExecuteStep(new Due_AI_DiscoverAvailableUpdate(_context), 10002, TITLE)) return;
            if (!_context.UpdateFound)
            {
                OnInfo(10000, TITLE, "Nessun aggiornamento disponibile.");
                return;
            }

            OnInfo(10003, TITLE, "Download dell'aggiornamento in corso...");
            Due_UpgradeHandler handler = _context.UpgradeHandler;
            if (!ExecuteStep(new Due_AI_UpgradeHandlerOperation(_context, "Download dell'aggiornamento",
                "Si è verificato un problema durante il download dell'aggiornamento.", h => handler.Download(h)), 10004, TITLE)) return;

            // An exe package is run as it is; only a zip is unpacked.
            if (handler.AvailableUpgradePackageFilePath != null && handler.AvailableUpgradePackageType == Due_UpgradeHandler.UpdatePackageType.ZIP
                && !ExecuteStep(new Due_AI_DecompressUpdatePackage(_context), 10005, TITLE)) return;

            _context.DownloadPerformed = true;
            OnInfo(10006, TITLE, "L'aggiornamento è stato scaricato.");

            if (_simpleUpdate && _context.InstallationDate == null
                && OnUserActionRequested(30010, "Installazione aggiornamento", "L'aggiornamento è stato scaricato ed è pronto all'installazione.\n\nSi desidera installarlo ora?"))
            {
                new Due_AI_UpdateInstallWorkflow(_context).Execute();
            }
        }
    }
}
