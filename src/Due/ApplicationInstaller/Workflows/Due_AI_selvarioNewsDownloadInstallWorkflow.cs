/*
 * Brings the selvarioNews files up to date by downloading them. It first checks for an internet
 * connection, then either runs the Due_AI_Download2bitNews step or tells the user the files cannot
 * be aligned. Progress goes out through OnInfo as a numeric code, a title and a message. The
 * connection check and the download step are built on the same context this workflow holds, so
 * they share its state.
 */
using Microsoft.VisualBasic;
using System.Windows.Forms;

using Due.ApplicationInstaller.Steps;
using Due.Utils;

namespace Due.ApplicationInstaller.Workflows
{
    public class Due_AI_selvarioNewsDownloadInstallWorkflow : Due_AI_AWokflow    
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Due_AI_selvarioNewsDownloadInstallWorkflow));

        public Due_AI_selvarioNewsDownloadInstallWorkflow(Due_AI_IContext context)
            : base(context)
        {
           
        }

        public override void Execute()
        {
            _log.Info("Started");

            OnInfo(20001, "Download Aggiornamento Files selvarioNews", "Verifica della disponibilità della connessione ad internet in corso...");
  
            //Verifico la disponibilità della connessione internet
            Due_AI_InternetConnectionCheck connectionCheck = new Due_AI_InternetConnectionCheck(_context);
            // The check must run before OnLine is read below, since the branch depends on its
            // result.
            connectionCheck.Execute();

            //Stato connessione internet
            OnInfo(20001, "Download Aggiornamento Files selvarioNews", "Verifica della disponibilità della connessione ad internet completata.");

            // When offline, no download step is created: the user sees only an information box and
            // Execute returns normally.
            if (connectionCheck.OnLine)
            {
                // ONLINE
                OnInfo(20001, "Download Aggiornamento Files selvarioNews", "Download in corso...");

                Due_AI_Download2bitNews downloadStep = new Due_AI_Download2bitNews(_context);
                downloadStep.Execute();

                // The completed-download message uses code 20003, while the earlier progress
                // messages all use 20001.
                OnInfo(20003, "Download Aggiornamento Files selvarioNews", "Download completato.");
            }
            else
            {
                // OFFLINE
                Program.ApplicationContext.ShowMessageBox("Nessuna connessione ad internet", "La connessione ad internet non è disponibile, di conseguenza non sarà possibile allineare i files per la selvarioNews.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

    }
}
