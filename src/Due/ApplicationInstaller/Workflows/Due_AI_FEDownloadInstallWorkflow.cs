using System.Windows.Forms;
using Due.ApplicationInstaller.Steps;
using log4net;

namespace Due.ApplicationInstaller.Workflows
{
    /// <summary>
    /// Workflow that refreshes the e-invoice (FE) library when an internet connection is available.
    /// </summary>
    public class Due_AI_FEDownloadInstallWorkflow : Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_FEDownloadInstallWorkflow));

        public Due_AI_FEDownloadInstallWorkflow(Due_AI_IContext context) : base(context) { }

        public override void Execute()
        {
            _log.Info("Started");

            OnInfo(20001, "Download Aggiornamento Files FE", "Verifica della disponibilità della connessione ad internet in corso...");
            Due_AI_InternetConnectionCheck connectionCheck = new Due_AI_InternetConnectionCheck(_context);
            // The check runs directly rather than through ExecuteStep. Only its OnLine result
            // decides what follows.
            connectionCheck.Execute();
            // Shown whatever the check found.
            OnInfo(20001, "Download Aggiornamento Files FE", "Verifica della disponibilità della connessione ad internet completata.");

            if (connectionCheck.OnLine)
            {
                OnInfo(20001, "Download Aggiornamento Files FE", "Download in corso...");
                // The download step is run directly, so the completion message follows whatever
                // its outcome.
                new Due_AI_DownloadFE(_context).Execute();
                OnInfo(20003, "Download Aggiornamento Files FE", "Download completato.");
            }
            else
            {
                // Being offline is not a failure. The user is told and the workflow ends without
                // downloading.
                Program.ApplicationContext.ShowMessageBox("Nessuna connessione ad internet",
                    "La connessione ad internet non è disponibile, di conseguenza non sarà possibile allineare i files per la fatturazione elettronica.",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
