/*
 * Checks for an internet connection and, only when the check reports online, runs the RustDesk
 * download step. Progress is reported through OnInfo, and both steps share the context passed to
 * the constructor. When offline, a message box is shown instead and nothing is downloaded.
 */
using System;
using Due.ApplicationInstaller.Steps;
using log4net;
using System.Windows.Forms;

namespace Due.ApplicationInstaller.Workflows
{
    public class Due_AI_RustDeskDownloadInstallWorkflow : Due_AI_AWokflow
    {
        public Due_AI_RustDeskDownloadInstallWorkflow(Due_AI_IContext context)
            : base(context)
        {

        }

        public override void Execute()
        {
            _log.Info(@"Started");

            OnInfo(20001, "Download Aggiornamento Files RustDesk", "Verifica della disponibilità della connessione ad internet in corso...");

            // CONTROLLO CONNESSIONE AD INTERNET...
            Due_AI_InternetConnectionCheck connectionCheck = new Due_AI_InternetConnectionCheck(_context);
            // Execute must run before OnLine is read, because the result is only known after the
            // check.
            connectionCheck.Execute();
           
            OnInfo(20001, "Download Aggiornamento Files RustDesk", "Verifica della disponibilità della connessione ad internet completata.");

            // Anything other than true takes the message box branch.
            if (connectionCheck.OnLine == true)
            {
                // SCARICO...
                OnInfo(20001, "Download Aggiornamento Files RustDesk", "Download in corso...");

                Due_AI_DownloadRustDesk downloadStep = new Due_AI_DownloadRustDesk(_context);
                downloadStep.Execute();

                // 20003 marks completion, while 20001 tags every earlier progress message.
                OnInfo(20003, "Download Aggiornamento Files RustDesk", "Download completato.");
            }
            else
            {
                Program.ApplicationContext.ShowMessageBox("Nessuna connessione ad internet",
                    "La connessione ad internet non è disponibile, di conseguenza non sarà possibile allineare i files per RustDesk.",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            
        }

        /// <summary>
        /// Only the start of Execute is logged here.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_RustDeskDownloadInstallWorkflow));
    }
}
