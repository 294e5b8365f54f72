/*
 * Workflow step that downloads the remote assistance software through the context's upgrade
 * handler and stores the returned file name in the context. The name currently held by the context
 * is passed to the handler, and download progress is relayed as step progress events. An
 * already-downloaded package is treated as success without updating the stored name; a connection
 * failure or any other exception ends as the step's error descriptor.
 */
using Due.Net;
using System;
using System.Windows.Forms;
using Due.BootStrapper;
using DueApplicationInstaller.Due.ApplicationInstaller;
using Microsoft.Win32;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    public class Due_AI_DownloadSoftwareAssistenza : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof (Due_AI_DownloadSoftwareAssistenza));

        public override string Name
        {
            get { return "Download software assistenza."; }
        }

        public Due_AI_DownloadSoftwareAssistenza(Due_AI_IContext context)
            : base(context)
        {
            if (context.UpgradeHandler == null)
                throw new ArgumentException("context.UpgradeHandler can not be null");
            // This step raises progress events from the download callback below.
            NeedProgressBar = true;
        }

        protected override void InternalExecute()
        {
            try
            {
                _log.Info("Downloading software assistenza...");

                // downloads packages
                try
                {
                    // Each download progress event becomes a step progress event carrying the same
                    // percentage.
                    DownloadProgressChangedEventHandler downloadEventHandler =
                        (object sender, DownloadProgressChangedEventArgs eventArgs) =>
                        {
                            this.OnProgressChanged(new Due_AI_ProgressChangedEventArgs(this, eventArgs.ProgressPercentage));
                        };

                    string currentFileName = _context.GetNomeSoftwareAssistenza();
                    string downloadedFileName = _context.UpgradeHandler.DownloadSoftwareAssistenza(downloadEventHandler, currentFileName);

                    if (downloadedFileName != null && !string.IsNullOrEmpty(downloadedFileName))
                    {
                        _log.Info(String.Format("Versione scaricata: {0}", downloadedFileName));
                    }
                    else
                    {
                        _log.Info(String.Format("Versione scaricata: {0}", ""));
                    }

                    // Called even when the returned name is null or empty, so the context receives
                    // it as returned.
                    _context.InserisciNomeSoftwareAssistenza(downloadedFileName);
                    
                }
                catch (NoConnectionException e)
                {
                    _log.Info("Parametri di connessione al database non corretti. Software di assistenza remoto non scaricato o aggiornato. Chiudere il DUE e riprovare.");
                    // Rethrown after logging; the outer catch turns it into the error descriptor.
                    throw e;
                }
                catch (Due.BootStrapper.PackageAlreadyDownloadedException)
                {
                }
                // The logged path is a fixed literal, not where the file was saved.
                _log.Info(String.Format("Software assistenza downloaded: {0}", "c:\\selvario\\"));
            }
            catch (Exception exception)
            {
                ErrorDescriptor = new Due.Utils.Due_ErrorDescriptor(
                    "Download software assistenza fallito",
                    "Si è verificato un problema durante il download del software di assistenza.",
                    null,
                    exception,
                    _log);
            }
        }
    }
}
