/*
 * Downloads the .Net framework 4.8 package through the context's UpgradeHandler and forwards
 * download percentages as progress events. It stores the returned file name in the context and a
 * full path in FullPathFile. The constructor requires UpgradeHandler and turns on the progress
 * bar. Exceptions do not leave InternalExecute; they are recorded in ErrorDescriptor.
 */
using System;
using Due.Net;
using log4net;
using DueApplicationInstaller.Due.ApplicationInstaller;
using Due.Utils;
using System.IO;

namespace Due.ApplicationInstaller.Steps
{
    public class Due_AI_DownloadFramework48 : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_DownloadFramework48));

        /// <summary>
        /// Workflow step name (described in installation phase)
        /// </summary>
        public override string Name { get { return "Download .Net framework 4.8"; } }

        /// <summary>
        /// Empty until InternalExecute sets it: install directory plus downloaded file name, the
        /// package path if it was already downloaded, or empty when no name comes back or the
        /// connection fails.
        /// </summary>
        public string FullPathFile = "";

        /// <summary>
        /// Workflow step constructor..
        /// </summary>
        /// <param name="context">Application wide shared information container. </param>
        public Due_AI_DownloadFramework48(Due_AI_IContext context)
            : base(context)
        {
            // Checked here because InternalExecute dereferences UpgradeHandler without a null
            // check.
            if (context.UpgradeHandler == null)
                throw new ArgumentException("context.UpgradeHandler can not be null");
            NeedProgressBar = true;
        }

        /// <summary>
        /// Perform download of the .Net framework 4.8 package.<br/>
        /// Emit a <see cref="Due_AI_ProgressChangedEventArgs"/> when reporting progress status..
        /// </summary>
        protected override void InternalExecute()
        {
            try
            {

                _log.Info("Downloading .Net framework 4.8...");

                DownloadProgressChangedEventHandler downloadProgressHandler = null;

                try
                {
                    // Each download progress event is re-raised through OnProgressChanged with the
                    // same percentage, wrapped in Due_AI_ProgressChangedEventArgs.
                    if (downloadProgressHandler == null)
                        downloadProgressHandler =
                            new DownloadProgressChangedEventHandler((sender, eventArgs) => OnProgressChanged(new Due_AI_ProgressChangedEventArgs(this, eventArgs.ProgressPercentage)));

                    string nomeFramework = _context.GetNomeFramework48();

                    string nomeFileDownload = _context.UpgradeHandler.DownloadSoftwareFramework48(downloadProgressHandler, nomeFramework);

                    if (!string.IsNullOrEmpty(nomeFileDownload))
                        _log.Info(string.Format("Versione scaricata: {0}", nomeFileDownload));
                    else
                        _log.Info(string.Format("Versione scaricata: {0}", ""));
                    
                    // The name is stored even when it is null or empty.
                    _context.InserisciNomeFramework48(nomeFileDownload);

                    DirectoryInfo installDirectory = new DirectoryInfo(Due.Utils.Due_SettingsUtils.GetNSISValueFromRegistry("DUE", "Install_Directory"));
                    // For example, install directory C:\X and file pkg.exe give C:\X\pkg.exe.
                    FullPathFile = string.IsNullOrEmpty(nomeFileDownload) ? "" : installDirectory.FullName + "\\" + nomeFileDownload;

                }
                catch (NoConnectionException ex)
                {
                    _log.Info("Parametri di connessione al database non corretti. Software .Net 4.8 non scaricato o aggiornato. Chiudere il programma e riprovare.");
                    FullPathFile = "";
                    // The outer catch handles this rethrow, so it ends up in ErrorDescriptor
                    // rather than reaching the caller.
                    throw ex;
                }
                catch (BootStrapper.PackageAlreadyDownloadedException ex)
                {
                    // An already downloaded package counts as success; the context name is not
                    // updated in this path.
                    FullPathFile = ex.PackagePath;
                }

                _log.Info(string.Format("Software Net 4.8 downloaded: {0}", @"c:\selvario\"));
            }
            catch (Exception ex)
            {
                // The step returns normally, and the failure is reported only through
                // ErrorDescriptor.
                ErrorDescriptor = new Due_ErrorDescriptor(
                    "Download software Net 4.8 fallito",
                    "Si è verificato un problema durante il download del software Net 4.8.",
                    null,
                    ex,
                    _log);
            }
        }
    }
}
