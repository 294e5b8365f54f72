/*
 * Workflow step that restarts the machine by running the system shutdown command with the restart
 * switch. Failure to start the process is turned into the step's error descriptor.
 */
using System.Diagnostics;
using log4net;
using System;
using Due.BootStrapper;

namespace Due.ApplicationInstaller.Steps
{
    public class Due_AI_RebootComputer : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof (Due_AI_RebootComputer));

        public override string Name
        {
            get { return "Riavvio del PC"; }
        }

        public Due_AI_RebootComputer(Due_AI_IContext context)
            : base(context)
        {
        }

        protected override void InternalExecute()
        {
            try
            {
                _log.Info("Rebooting computer...");

                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "shutdown";
                    process.StartInfo.Arguments = "/r";
                    process.Start();
                    // Waits only for the shutdown command to exit, which can happen before the
                    // restart itself; its exit code is not checked, so a failing command sets no
                    // error.
                    process.WaitForExit();
                }
            }
            catch (Exception exception)
            {
                ErrorDescriptor = new Due.Utils.Due_ErrorDescriptor(
                    "Installazione dell'aggiornamento fallita",
                    "Si è verificato un problema durante il riavvio del pc.", null, exception, _log);
            }
        }
    }
}
