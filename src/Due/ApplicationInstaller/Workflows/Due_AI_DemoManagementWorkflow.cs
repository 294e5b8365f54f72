using Due.ApplicationInstaller.Steps;
using Due.DemoManagement;
using log4net;

namespace Due.ApplicationInstaller.Workflows
{
    /// <summary>
    /// Lists the demos offered to the reseller and installs each one the user accepts.
    /// </summary>
    public class Due_AI_DemoManagementWorkflow : Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_DemoManagementWorkflow));

        private const string TITLE = "Gestione delle demo";

        public Due_AI_DemoManagementWorkflow(Due_AI_IContext context) : base(context) { }

        public override void Execute()
        {
            _log.Info("Started");

            OnInfo(30001, TITLE, "Recupero delle demo disponibili in corso...");
            // A failure in fetching the list ends the workflow, after ExecuteStep reports it under
            // code 30002.
            if (!ExecuteStep(new Due_AI_GetAvailableDemos(_context), 30002, TITLE)) return;
            if (_context.AvailableDemos.Count == 0)
            {
                OnInfo(30003, TITLE, "Non ci sono demo disponibili.");
                return;
            }

            // Every demo is offered separately. Each confirmation runs its own download and
            // install workflow.
            foreach (Demo demo in _context.AvailableDemos)
            {
                if (OnUserActionRequested(30004, TITLE, string.Format("Installare la demo {0}?\n\n{1}", demo.Name, demo.Description)))
                {
                    new Due_AI_DemoDecompressAndInstallOrUpdateWorkflow(_context, demo).Execute();
                }
            }
        }
    }
}
