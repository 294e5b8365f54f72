/*
 * Downloads the FE files that match the installed software version as one step of the installer
 * workflow, and records any failure instead of throwing it. The step turns the current version
 * into a server folder name and asks the context's upgrade handler to fetch the files from that
 * folder. It then hands the returned package version back to the context. Download progress is
 * forwarded as step progress, so the step asks for a progress bar.
 */
using System;
using Due.ApplicationInstaller;
using Due.Net;
using Due.Utils;
using DueApplicationInstaller.Due.ApplicationInstaller;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step used to download all, if any, mandatory software.
    /// </summary>
    public class Due_AI_DownloadFE : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_DownloadFE));

        /// <summary>
        /// <see cref="Due_AI_AWorkflowStep.Name"/>
        /// </summary>
        public override string Name
        {
            get
            {
                return "Download software FE.";
            }
        }

        /// <summary>
        /// Construcutor
        /// </summary>
        /// <param name="context">The new context</param>
        /// <exception cref="ArgumentException">If one or more required parameters are missing or not valid.</exception>
        public Due_AI_DownloadFE(Due_AI_IContext context)
            : base(context)
        {
            // InternalExecute uses UpgradeHandler without checking it, so a missing handler is
            // rejected here, before the step runs.
            if (context.UpgradeHandler == null)
            {
                throw new ArgumentException("context.UpgradeHandler can not be null");
            }

            NeedProgressBar = true;
        }

        /// <summary>
        /// <see cref="Due_AI_AWorkflowStep.InternalExecute"/>
        /// </summary>
        protected override void InternalExecute()
        {
            try
            {
                _log.Info("Downloading FE...");

                try
                {
                    // Passes each download progress percentage to the workflow unchanged, so the
                    // progress bar follows the handler's own reports.
                    DownloadProgressChangedEventHandler callback = (sender, eventArgs) =>
                        {
                            OnProgressChanged(
                                new Due_AI_ProgressChangedEventArgs(this, eventArgs.ProgressPercentage));
                        };

                    string currentFileName = _context.GetNomeFilesFE();
                    string engineVersion = _context.GetCurrentSoftwareVersion();
                    // System.Version throws on a string that is not at least major.minor, such as
                    // "20"; the outer catch turns that exception into this step's ErrorDescriptor.
                    Version vCerca = new Version(engineVersion);

                    // Versions below 18 download nothing and skip the context update, so they
                    // reach only the final log line.
                    if (vCerca.Major >= 18)
                    {
                        // The folder name is the major number: 19.4 gives "19", 20.149 gives "20",
                        // and 20.150 or 20.200 gives "20_150".
                        String cartellaDaScaricare = vCerca.Major.ToString();

                        // Versione DUE 20.150
                        //Aggiunto il sulffisso "_150"
                        if (vCerca.Major == 20 && vCerca.Minor >= 150 )
                            cartellaDaScaricare = cartellaDaScaricare + "_150";

                        _log.Info(String.Format("Cartella recupero FE: {0}", cartellaDaScaricare));

                        var pkgVersion = _context.UpgradeHandler.DownloadFEFiles(callback, cartellaDaScaricare, currentFileName);
                        if (!String.IsNullOrEmpty(pkgVersion))
                            _log.Info(String.Format("Versione scaricata: {0}", pkgVersion));
                        else
                            _log.Info(String.Format("Versione scaricata: {0}", ""));

                        // The package version is stored even when it is null or empty, which the
                        // log branches above allow for.
                        _context.InserisciFilesFE(pkgVersion);
                    }
                }
                catch (NoConnectionException ex)
                {
                    _log.Info("Parametri di connessione al database non corretti. " +
                        "Software di assistenza remoto non scaricato o aggiornato. Chiudere il DUE e riprovare.");
                    // Rethrown only so the outer handler catches it and records it as this step's
                    // error.
                    throw ex;
                }
                catch (Due.BootStrapper.PackageAlreadyDownloadedException)
                {
                }

                // Reached after a completed download, after an already downloaded package, or for
                // a version below 18.
                _log.Info(string.Format("Software assistenza downloaded: {0}", "c:\\selvario\\"));
            }
            catch (Exception ex)
            {
                // Failures are stored rather than rethrown, so the workflow learns that this step
                // failed by reading ErrorDescriptor.
                ErrorDescriptor = new Due_ErrorDescriptor(
                        "Download Files FE fallito",
                        "Si è verificato un problema durante il download dei files per FE.",
                        null,
                        ex,
                        _log);
            }
        }
    }
}
