/*
 * Fetches the list of available demos from a remote repository and stores it on the shared
 * workflow context as one installer step. InternalExecute clears the context's list, then fills it
 * using the reseller held by the context's info manager. Any exception is recorded as an
 * ErrorDescriptor instead of propagating.
 */
using System;
using System.Windows.Forms;

using Due.Utils;
using Due.DemoManagement;

namespace Due.ApplicationInstaller.Steps
{
    public class Due_AI_GetAvailableDemos : Due_AI_AWorkflowStep
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Due_AI_GetAvailableDemos));

        public override string Name
        {
            get { return "Recupero delle demo disponibili"; }
        }


        public Due_AI_GetAvailableDemos(Due_AI_IContext context)
            :base(context)
        {
        }

        protected override void InternalExecute()
        {
            try
            {
                // Cleared first so that, if the fetch throws, later steps see null rather than a
                // list from an earlier run.
                _context.AvailableDemos = null;

                using (RemoteDemoRepository _rep = new RemoteDemoRepository())
                {
                    // The repository is disposed as soon as the list is read; -1 asks for the demos
                    // of every product.
                    _context.AvailableDemos = _rep.GetAvailableDemos(-1, _context.DueInfoManager.Reseller);
                }

            }
            catch (Exception _ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Gestione demo", "Si è verificato un problema durante il recupero delle demo disponibili.", null, _ex, _log);
            }
        }

    }
}
