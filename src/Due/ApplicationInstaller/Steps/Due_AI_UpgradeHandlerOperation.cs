using System;
using Due.BootStrapper;
using Due.Net;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that runs one service of the upgrade handler (a download, a copy or an
    /// unpacking), forwarding download progress. A package found already downloaded is a success.
    /// </summary>
    public class Due_AI_UpgradeHandlerOperation : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_UpgradeHandlerOperation));

        private readonly string _name;
        private readonly string _errorMessage;
        /// <summary>
        /// The operation receives a progress handler to attach to its own download.
        /// </summary>
        private readonly Action<DownloadProgressChangedEventHandler> _operation;

        public override string Name
        {
            get { return _name; }
        }

        public Due_AI_UpgradeHandlerOperation(Due_AI_IContext context, string name, string errorMessage, Action<DownloadProgressChangedEventHandler> operation)
            : base(context)
        {
            if (context.UpgradeHandler == null) throw new ArgumentException("context.UpgradeHandler can not be null");
            _name = name;
            _errorMessage = errorMessage;
            _operation = operation;
            // Set for operations that download, so their percentage has a bar.
            NeedProgressBar = true;
        }

        protected override void InternalExecute()
        {
            try
            {
                _log.InfoFormat("{0}...", _name);
                _operation((sender, e) => OnProgressChanged(new Due_AI_ProgressChangedEventArgs(this, e.ProgressPercentage)));
                _log.InfoFormat("{0}: completed", _name);
            }
            catch (PackageAlreadyDownloadedException ex)
            {
                _log.InfoFormat("{0}: package already downloaded at {1}", _name, ex.PackagePath);
            }
            catch (Exception ex)
            {
                // The caller supplies the error message, since one class serves several
                // operations.
                ErrorDescriptor = new Due_ErrorDescriptor(_name + " fallito", _errorMessage, null, ex, _log);
            }
        }
    }
}
