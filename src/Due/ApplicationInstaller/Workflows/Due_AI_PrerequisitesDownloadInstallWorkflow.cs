using Due.ApplicationInstaller.Steps;
using Due.BootStrapper;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Workflows
{
    /// <summary>
    /// Downloads (or takes from a local package) the prerequisites of the software, unpacks them
    /// and, if the user agrees, installs them and offers to restart the PC.
    /// </summary>
    public class Due_AI_PrerequisitesDownloadInstallWorkflow : Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_PrerequisitesDownloadInstallWorkflow));

        private const string TITLE = "Installazione dei prerequisiti";

        private readonly string _localPackagePath;

        public Due_AI_PrerequisitesDownloadInstallWorkflow(Due_AI_IContext context) : this(context, null) { }

        public Due_AI_PrerequisitesDownloadInstallWorkflow(Due_AI_IContext context, string localPackagePath) : base(context)
        {
            _localPackagePath = localPackagePath;
        }

        public override void Execute()
        {
            _log.Info("Started");
            Due_UpgradeHandler handler = _context.UpgradeHandler;

            OnInfo(50001, TITLE, "Preparazione dei prerequisiti in corso...");
            Due_AI_AWorkflowStep prepare = _localPackagePath == null
                ? new Due_AI_UpgradeHandlerOperation(_context, "Download dei prerequisiti", "Si è verificato un problema durante il download dei prerequisiti.", h => handler.DownloadPrerequisites(h))
                : new Due_AI_UpgradeHandlerOperation(_context, "Copia dei prerequisiti", "Si è verificato un problema durante la copia dei prerequisiti.", h => handler.PrepareLocalPrerequisitesSetupPackage(_localPackagePath));
            if (!ExecuteStep(prepare, 50002, TITLE)) return;

            if (handler.DownloadedPrerequisitesFileName == null)
            {
                OnInfo(50006, TITLE, "Non ci sono prerequisiti da installare.");
                Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "PrerequisitesInstalled", true);
                return;
            }

            if (!ExecuteStep(new Due_AI_DecompressPrerequisitesPackage(_context), 50003, TITLE)) return;

            if (!OnUserActionRequested(50004, TITLE, "Verrà ora avviata l'installazione dei prerequisiti del software.\n\nProcedere?"))
            {
                _log.Info("User didn't want to install prerequisites.");
                return;
            }
            if (!ExecuteStep(new Due_AI_RunSetup(_context, TITLE, () => Due_AI_RunSetup.FindSetup(handler.PrerequisitesDecompressedFolder)), 50005, TITLE)) return;

            Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "PrerequisitesInstalled", true);
            OnInfo(50006, TITLE, "Installazione dei prerequisiti completata.");
            OfferReboot(50007, TITLE);
        }
    }
}
