/*
 * Downloads a package through the context's upgrade handler, relays its percentage progress to the
 * step's progress events, and records the returned version in the context. The constructor
 * requires an upgrade handler and turns on the progress bar. Every exception from the download is
 * stored in ErrorDescriptor instead of leaving InternalExecute, so callers learn of failure from
 * the step rather than from a throw.
 */
using System;
using DueApplicationInstaller.Due.ApplicationInstaller;
using Due.BootStrapper;
using Due.Net;
using Due.Utils;

namespace Due.ApplicationInstaller.Steps
{
    public class Due_AI_DownloadRustDesk
        : Due_AI_AWorkflowStep
    {
        #region IWorkflowStep Members

        public override string Name => "Download software selvarioRustDesk.";

        #endregion

        #region Ctor

        /// <summary>
        /// Fails early with ArgumentException when UpgradeHandler is null, because InternalExecute
        /// calls it without a check.
        /// </summary>
        public Due_AI_DownloadRustDesk(Due_AI_IContext context)
            : base(context)
        {
            
            if (context.UpgradeHandler == null)
                throw new ArgumentException("context.UpgradeHandler can not be null");
          
            NeedProgressBar = true;
        }

        #endregion

        #region Overrides of Due_AI_AWorkflowStep

        protected override void InternalExecute()
        {
            DownloadProgressChangedEventHandler handler = null;
            try
            {
                _log.Info("Downloading selvarioRustDesk...");
                try
                {
                    if (handler == null)
                        handler = this.OnRustDeskDownloadChanged;

                    var fileName = _context.GetNomeFiles2bitRustDesk();
                    // The handler receives progress callbacks during the download. The returned
                    // version may be null or empty, and in that case an empty version is logged
                    // and still passed to InserisciFileRustDesk.
                    var version = _context.UpgradeHandler.DownloadRustDeskFiles(handler, fileName);

                    if (!string.IsNullOrEmpty(version))
                    {
                        _log.Info($"Versione scaricata: {version}");
                    }
                    else
                    {
                        _log.Info($"Versione scaricata: {""}");
                    }

                    _context.InserisciFileRustDesk(version);
                }
                catch (NoConnectionException ex)
                {
                    _log.Info(
                        "Parametri di connessione al database non corretti. Softwar selvarioRustDesk non scaricato o aggiornato. Chiudere il DUE e riprovare.");
                    // The rethrow does not leave the method: the outer catch below turns it into
                    // ErrorDescriptor, after the connection hint above has been logged.
                    throw ex;
                }
                catch (PackageAlreadyDownloadedException)
                {
                }

                // This line is reached both after a download and when the package was already
                // downloaded; in the second case InserisciFileRustDesk is skipped.
                _log.Info($"Software assistenza downloaded: {@"c:\selvario\"}");
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Download Files selvarioRustDesk fallito", "Si è verificato un problema durante il download dei files per selvarioRustDesk.", null, ex, _log);
            }
        }

        /// <summary>
        /// Relays only the percentage, with this step as the source.
        /// </summary>
        private void OnRustDeskDownloadChanged(object sender, DownloadProgressChangedEventArgs eventArgs)
        {
            OnProgressChanged(new Due_AI_ProgressChangedEventArgs(this, eventArgs.ProgressPercentage));
        }

        #endregion

        #region Fields

        private static readonly log4net.ILog _log =
                log4net.LogManager.GetLogger(typeof(Due_AI_DownloadRustDesk));

        #endregion
    }
}
