/*
 * Base for installer steps. Execute wraps the subclass's InternalExecute between StepStarted and
 * StepCompleted notifications from the shared context, and turns any exception it throws into a
 * logged failure. A step reports a handled failure by setting ErrorDescriptor, and Outcome
 * combines that with the thrown flag. Exceptions from notification handlers are logged and
 * swallowed.
 */
using System;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller
{
    /// <summary>
    /// One step of a workflow. Steps do not throw: a failure is left in ErrorDescriptor and read
    /// through Outcome.
    /// </summary>
    public abstract class Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_AWorkflowStep));

        protected Due_AI_IContext _context;

        /// <summary>
        /// Set only when InternalExecute threw; it is kept apart from ErrorDescriptor so that a
        /// step which threw still reads as failed.
        /// </summary>
        private bool _threw;

        protected Due_AI_AWorkflowStep(Due_AI_IContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            _context = context;
        }

        public abstract string Name { get; }

        public bool NeedProgressBar { get; protected set; }

        public Due_ErrorDescriptor ErrorDescriptor { get; protected set; }

        /// <summary>
        /// False when the step stored an error or threw; in the latter case ErrorDescriptor is null.
        /// </summary>
        public bool Outcome
        {
            get { return !_threw && ErrorDescriptor == null; }
        }

        public void Execute()
        {
            // Both fields are reset first, so the same step object can be executed again without
            // an earlier failure still showing.
            _threw = false;
            ErrorDescriptor = null;
            Raise(_context.StepStarted);
            try
            {
                InternalExecute();
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Step '{0}' failed", Name), ex);
                _threw = true;
            }
            // Raised whether InternalExecute succeeded, stored an error or threw.
            Raise(_context.StepCompleted);
        }

        protected abstract void InternalExecute();

        protected void OnProgressChanged(Due_AI_ProgressChangedEventArgs e)
        {
            try
            {
                if (_context.ActiveStepProgressChanged != null)
                    _context.ActiveStepProgressChanged(this, e);
            }
            catch (Exception ex)
            {
                _log.Error("OnProgressChanged", ex);
            }
        }

        private void Raise(EventHandler<Due_AI_StepEventArgs> handler)
        {
            try
            {
                if (handler != null)
                    handler(this, new Due_AI_StepEventArgs(this));
            }
            catch (Exception ex)
            {
                _log.Error("Step event", ex);
            }
        }
    }
}
