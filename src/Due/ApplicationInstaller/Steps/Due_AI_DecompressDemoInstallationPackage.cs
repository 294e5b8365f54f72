/*
 * Downloads a demo package into a temporary folder and then unpacks it in that same folder.
 * Download progress is forwarded as this step's progress. The folder is then recorded on the Demo,
 * where the install step searches it for the database backup. NeedProgressBar is set in the
 * constructor because the download reports percentages.
 */
using System;
using System.IO;
using Due.DemoManagement;
using Due.Net;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that downloads the package of a demo and unpacks it into a new temporary
    /// folder, left in Demo.LocalFolderPath.
    /// </summary>
    public class Due_AI_DecompressDemoInstallationPackage : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_DecompressDemoInstallationPackage));

        private readonly Demo _demo;

        public override string Name
        {
            get { return "Decompressione della demo"; }
        }

        public Due_AI_DecompressDemoInstallationPackage(Due_AI_IContext context, Demo demo) : base(context)
        {
            if (context.CompressionManager == null) throw new ArgumentException("context.CompressionManager can not be null");
            _demo = demo;
            NeedProgressBar = true;
        }

        protected override void InternalExecute()
        {
            try
            {
                string folder = _context.DueInfoManager.GetNewTempFolderPath();
                // The package file and its unpacked contents share this one folder.
                string package = Path.Combine(folder, _demo.FileName);

                _log.InfoFormat("Downloading demo {0}...", _demo.Name);
                var downloader = new Due_Downloader();
                // Each DownloadProgressChanged from the downloader is wrapped in a
                // Due_AI_ProgressChangedEventArgs that names this step.
                downloader.DownloadProgressChanged += (sender, e) => OnProgressChanged(new Due_AI_ProgressChangedEventArgs(this, e.ProgressPercentage));
                downloader.Download(RemoteDemoRepository.GetPackageUri(_demo), package);

                _context.CompressionManager.Deflate(new FileInfo(package), new DirectoryInfo(folder));
                // Set only after a successful unpack, so after a failure LocalFolderPath keeps
                // whatever value it had before.
                _demo.LocalFolderPath = folder;
                _log.InfoFormat("Demo {0} unpacked in {1}", _demo.Name, folder);
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Gestione delle demo", string.Format("Si è verificato un problema durante lo scaricamento della demo {0}.", _demo.Name), null, ex, _log);
            }
        }
    }
}
