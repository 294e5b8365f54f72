using System;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that checks whether the selvario servers can be reached; the side tools are
    /// downloaded from them only when OnLine is true.
    /// </summary>
    public class Due_AI_InternetConnectionCheck : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_InternetConnectionCheck));

        public override string Name
        {
            get { return "Verifica della connessione ad internet"; }
        }

        public bool OnLine { get; private set; }

        public Due_AI_InternetConnectionCheck(Due_AI_IContext context) : base(context) { }

        /// <summary>
        /// Being offline is an answer, not an error: a failed probe only leaves OnLine false.
        /// </summary>
        protected override void InternalExecute()
        {
            OnLine = false;
            try
            {
                OnLine = _context.UpgradeHandler.Proxy.IsUpgradeServerOnline();
            }
            catch (Exception ex)
            {
                _log.Warn("Internet connection check failed", ex);
            }
            _log.InfoFormat("OnLine = {0}", OnLine);
        }
    }
}
