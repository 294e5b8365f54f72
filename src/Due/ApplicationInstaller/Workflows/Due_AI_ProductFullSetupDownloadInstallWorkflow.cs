using Due.ApplicationInstaller.Steps;
using Due.BootStrapper;
using log4net;

namespace Due.ApplicationInstaller.Workflows
{
    /// <summary>
    /// Installs the software: the user picks the product (unless a local package is given), its
    /// full setup is downloaded, unpacked and, if the user agrees, run; the chosen demo follows.
    /// </summary>
    public class Due_AI_ProductFullSetupDownloadInstallWorkflow : Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_ProductFullSetupDownloadInstallWorkflow));

        private const string TITLE = "Installazione del software";

        private readonly string _localPackagePath;

        public Due_AI_ProductFullSetupDownloadInstallWorkflow(Due_AI_IContext context) : this(context, null) { }

        public Due_AI_ProductFullSetupDownloadInstallWorkflow(Due_AI_IContext context, string localPackagePath) : base(context)
        {
            _localPackagePath = localPackagePath;
        }

        public override void Execute()
        {
            _log.Info("Started");
            Due_UpgradeHandler handler = _context.UpgradeHandler;

            if (_localPackagePath == null)
            {
                if (!ExecuteStep(new Due_AI_SelezioneSoftwareDaInstallare(_context), 70001, TITLE)) return;
                OnInfo(70002, TITLE, string.Format("Download di {0} {1} in corso...", _context.NomeDelSoftwareDaInstallare, _context.VersioneDelSoftwareDaInstallare));
            }
            if (!ExecuteStep(new Due_AI_UpgradeHandlerOperation(_context, "Download del software", "Si è verificato un problema durante il download del software.",
                h => { if (_localPackagePath == null) handler.DownloadProductFullSetup(_context.IdDelSoftwareDaInstallare, _context.DueInfoManager.Reseller, h); else handler.PrepareLocalProductFullSetupPackage(_localPackagePath); }), 70003, TITLE)) return;
            if (handler.DownloadedProductFullSetupFileName == null)
            {
                OnInfo(70007, TITLE, "Non c'è un'installazione del software da eseguire.");
                return;
            }
            if (!ExecuteStep(new Due_AI_UpgradeHandlerOperation(_context, "Decompressione del software", "Si è verificato un problema durante la decompressione del software.",
                h => handler.DecompressDueSetup()), 70004, TITLE)) return;

            if (!OnUserActionRequested(70005, TITLE, "Verrà ora avviata l'installazione del software.\n\nProcedere?"))
            {
                _log.Info("User didn't want to run the setup.");
                return;
            }
            if (!ExecuteStep(new Due_AI_RunSetup(_context, TITLE, () => Due_AI_RunSetup.FindSetup(handler.ProductFullSetupDecompressedFolder)), 70006, TITLE)) return;
            OnInfo(70007, TITLE, "Installazione del software completata.");

            if (_context.WantToInstallDemo)
                new Due_AI_DemoManagementWorkflow(_context).Execute();
        }
    }
}
