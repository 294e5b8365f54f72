/*
 * Closes a program by killing each process with the given name, waiting up to 30 seconds for each
 * to exit. It then checks again by name and sets ErrorDescriptor if any is still running. The
 * label only shapes the step name and messages, for example "Chiusura di " followed by the label.
 */
using System;
using System.Diagnostics;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that kills every running process of the given name.
    /// </summary>
    public class Due_AI_KillProcessIfNeeded : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_KillProcessIfNeeded));

        private readonly string _processName;
        private readonly string _label;

        public override string Name
        {
            get { return "Chiusura di " + _label; }
        }

        public Due_AI_KillProcessIfNeeded(Due_AI_IContext context, string processName, string label) : base(context)
        {
            _processName = processName;
            _label = label;
        }

        protected override void InternalExecute()
        {
            try
            {
                // GetProcessesByName expects the name without the ".exe" extension; an empty
                // result goes straight to the final check.
                foreach (Process process in Process.GetProcessesByName(_processName))
                {
                    using (process)
                    {
                        _log.InfoFormat("Killing {0} ({1})...", _processName, process.Id);
                        process.Kill();
                        // The wait's result is not inspected; the IsRunning test after the loop
                        // decides success.
                        process.WaitForExit(30000);
                    }
                }
                if (Due_ProcessUtils.IsRunning(_processName))
                    ErrorDescriptor = new Due_ErrorDescriptor("Chiusura del software fallita", string.Format("Non è stato possibile chiudere {0}.", _label), null, null, _log);
            }
            catch (Exception ex)
            {
                // Kill can throw, for instance when access is denied, which lands here and skips
                // any processes not yet killed.
                ErrorDescriptor = new Due_ErrorDescriptor("Chiusura del software fallita", string.Format("Non è stato possibile chiudere {0}.", _label), null, ex, _log);
            }
        }
    }
}
