using System;
using System.IO;
using Due.ApplicationInstaller.Steps;
using Due.Events;
using log4net;

namespace Due.ApplicationInstaller
{
    /// <summary>
    /// A workflow of steps over a shared context; it reports through the context's handlers, as
    /// Due.Sys.Due_BaseWorkFlow does through its own.
    /// </summary>
    public abstract class Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_AWokflow));

        protected Due_AI_IContext _context;

        protected Due_AI_AWokflow(Due_AI_IContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            _context = context;
        }

        public abstract void Execute();

        protected void OnInfo(int code, string title, string message)
        {
            try
            {
                if (_context.Info == null) return;
                var e = new Due_MessageEventArgs(string.Empty, title, message);
                e.Code = code;
                _context.Info(this, e);
            }
            catch (Exception ex)
            {
                _log.Error("OnInfo", ex);
            }
        }

        protected void OnWarning(int code, string title, string message)
        {
            try
            {
                if (_context.Warning == null) return;
                var e = new Due_MessageEventArgs(string.Empty, title, message);
                e.Code = code;
                _context.Warning(this, e);
            }
            catch (Exception ex)
            {
                _log.Error("OnWarning", ex);
            }
        }

        protected void OnError(int code, string title, string message, Exception exc)
        {
            try
            {
                if (_context.Error == null) return;
                var e = new Due_ErrorMessageEventArgs(string.Empty, title, message, exc);
                e.Code = code;
                _context.Error(this, e);
            }
            catch (Exception ex)
            {
                _log.Error("OnError", ex);
            }
        }

        protected bool OnUserActionRequested(int code, string title, string message)
        {
            var e = new Due_UserActionEventArgs<bool>(string.Empty, title, message);
            e.Code = code;
            if (_context.UserActionRequested != null)
                _context.UserActionRequested(this, e);
            return e.UserFeedback;
        }

        /// <summary>
        /// Reports the state of one item of the running multi-step action; info is the caption,
        /// read back as Info["info"].
        /// </summary>
        protected void OnReportProgress(string info, string title, string description)
        {
            try
            {
                if (_context.ReportProgress == null) return;
                var e = new Due_MessageEventArgs(string.Empty, title, description);
                e.Info["info"] = info;
                _context.ReportProgress(this, e);
            }
            catch (Exception ex)
            {
                _log.Error("OnReportProgress", ex);
            }
        }

        protected void OnNewMultiStepAction()
        {
            try
            {
                if (_context.NewMultiStepAction != null)
                    _context.NewMultiStepAction(this, new Due_MessageEventArgs(string.Empty, string.Empty, string.Empty));
            }
            catch (Exception ex)
            {
                _log.Error("OnNewMultiStepAction", ex);
            }
        }

        protected void OnMultiStepActionCompletion()
        {
            try
            {
                if (_context.MultiStepActionCompletion != null)
                    _context.MultiStepActionCompletion(this, new Due_EventArgs(string.Empty));
            }
            catch (Exception ex)
            {
                _log.Error("OnMultiStepActionCompletion", ex);
            }
        }

        /// <summary>
        /// Runs a step; when it fails reports its error under the given code and returns false.
        /// </summary>
        protected bool ExecuteStep(Due_AI_AWorkflowStep step, int errorCode, string title)
        {
            step.Execute();
            if (step.Outcome) return true;
            OnError(errorCode, title, string.Format("{0}\nImpossibile continuare.", step.ErrorDescriptor == null ? null : step.ErrorDescriptor.Message),
                step.ErrorDescriptor == null ? null : step.ErrorDescriptor.Error);
            return false;
        }

        /// <summary>
        /// Unpacks a package chosen by the user into a new temporary folder and returns the folder.
        /// </summary>
        protected string DecompressLocalPackage(string packagePath)
        {
            string folder = _context.DueInfoManager.GetNewTempFolderPath();
            _context.CompressionManager.Deflate(new FileInfo(packagePath), new DirectoryInfo(folder));
            return folder;
        }

        /// <summary>
        /// Asks the user to restart the PC to complete an installation, and restarts it on a yes.
        /// </summary>
        protected void OfferReboot(int code, string title)
        {
            if (OnUserActionRequested(code, title, "È necessario riavviare il computer per completare l'installazione.\n\nRiavviare ora?"))
                ExecuteStep(new Due_AI_RebootComputer(_context), code, title);
        }
    }
}
