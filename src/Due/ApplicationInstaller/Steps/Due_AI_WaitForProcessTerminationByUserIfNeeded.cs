using System.IO;
using System.Threading;
using Due.Events;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that asks the user to close a program and waits until it is closed; the user
    /// may give up, which fails the step.
    /// </summary>
    public class Due_AI_WaitForProcessTerminationByUserIfNeeded : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_WaitForProcessTerminationByUserIfNeeded));

        private readonly string _processName;
        private readonly string _label;

        public override string Name
        {
            get { return "Chiusura di " + _label; }
        }

        /// <param name="exeName">Executable name, with or without ".exe"</param>
        /// <param name="label">Name shown to the user</param>
        public Due_AI_WaitForProcessTerminationByUserIfNeeded(Due_AI_IContext context, string exeName, string label) : base(context)
        {
            _processName = exeName;
            _label = label;
        }

        protected override void InternalExecute()
        {
            while (Due_ProcessUtils.IsRunning(_processName))
            {
                var question = new Due_UserActionEventArgs<bool>(string.Empty, "Installazione aggiornamento",
                    string.Format("Chiudere {0} e premere Sì per continuare l'installazione dell'aggiornamento.\n\nPremere No per annullare.", _label));
                if (_context.UserActionRequested != null)
                    _context.UserActionRequested(this, question);
                if (!question.UserFeedback)
                {
                    ErrorDescriptor = new Due_ErrorDescriptor("Installazione aggiornamento", string.Format("{0} è ancora in esecuzione.", _label), null, null, _log);
                    return;
                }
                Thread.Sleep(1000);
            }
        }
    }
}
