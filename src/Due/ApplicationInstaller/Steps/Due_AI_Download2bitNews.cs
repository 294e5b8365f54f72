/*
 * Workflow step that downloads the selvarioNews files through the context's upgrade handler and
 * stores the returned file name in the context. Download progress from the handler is relayed as
 * step progress events. An already-downloaded package is treated as success without touching the
 * stored name, while a connection failure or any other exception ends as the step's error
 * descriptor.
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
    public class Due_AI_Download2bitNews : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof (Due_AI_Download2bitNews));

        public override string Name
        {
            get { return "Download software selvarioNews."; }
        }

        public Due_AI_Download2bitNews(Due_AI_IContext context)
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
                _log.Info("Downloading selvarioNews...");

                // downloads packages
                try
                {
                    // Each download progress event becomes a step progress event with the same
                    // percentage, e.g. 40 in gives 40 out.
                    DownloadProgressChangedEventHandler downloadEventHandler =
                        (object sender, DownloadProgressChangedEventArgs eventArgs) =>
                        {
                            this.OnProgressChanged(new Due_AI_ProgressChangedEventArgs(this, eventArgs.ProgressPercentage));
                        };

                    string currentFileName = _context.GetNomeFiles2bitNews();
                    string downloadedFileName = _context.UpgradeHandler.Download2bitNewsFiles(downloadEventHandler, currentFileName);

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
                    _context.InserisciFile2bitNews(downloadedFileName);
                    
                }
                catch (NoConnectionException e)
                {
                    _log.Info("Parametri di connessione al database non corretti. Softwar 2bitnews non scaricato o aggiornato. Chiudere il DUE e riprovare.");
                    // Rethrown after logging; the outer catch below turns it into the error
                    // descriptor.
                    throw e;
                }
                catch (Due.BootStrapper.PackageAlreadyDownloadedException)
                {
                }
                // The logged path is a fixed literal, not the downloaded file's location.
                _log.Info(String.Format("Software assistenza downloaded: {0}", "c:\\selvario\\"));
            }
            catch (Exception exception)
            {
                ErrorDescriptor = new Due.Utils.Due_ErrorDescriptor(
                    "Download Files selvarioNews fallito",
                    "Si è verificato un problema durante il download dei files per selvarioNews.",
                    null,
                    exception,
                    _log);
            }
        }
    }
}
