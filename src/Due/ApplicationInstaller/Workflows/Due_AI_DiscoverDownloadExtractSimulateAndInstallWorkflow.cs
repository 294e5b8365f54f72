/*
 * Drives the full update cycle: discover, download and extract, then simulate the update scripts,
 * then install once the user agrees. All stages share one context and report their results through
 * it (UpdateFound, DownloadPerformed, SimulationOutcome). Each stage runs only when the previous
 * one succeeded. Installation is offered only when the context holds no installation date. A
 * private helper turns failed script simulations into an error report sent through the pooled
 * errors manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Due.ApplicationInstaller.Steps;
using log4net;
using Due.Utils;
using Due.ApplicationInstaller.Utils;
using Due.Errors;
using Due.Data;
using Due.Sys;

namespace Due.ApplicationInstaller.Workflows
{
    public class Due_AI_DiscoverDownloadExtractSimulateAndInstallWorkflow : Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_DiscoverDownloadExtractSimulateAndInstallWorkflow));

        public Due_AI_DiscoverDownloadExtractSimulateAndInstallWorkflow(Due_AI_IContext context) : base(context) { }

        public override void Execute()
        {
            _log.Info("Started");

            Due_AI_DiscoverDownloadAndExtractWorkflow discoverDownloadWorkflow = new Due_AI_DiscoverDownloadAndExtractWorkflow(_context, simpleUpdate: false);
            discoverDownloadWorkflow.Execute();

            // If either flag is false, the workflow ends silently; no error is raised here.
            if(_context.UpdateFound == false || _context.DownloadPerformed == false)
            {
                return;
            }

            Due_AI_ScriptSimulationWorkflow simulationWorkflow = new Due_AI_ScriptSimulationWorkflow(_context);
            simulationWorkflow.Execute();

            // A failed simulation also returns without raising anything from this workflow.
            if (_context.SimulationOutcome == false)
            {
                return;
            }

            // A non-null InstallationDate skips both the prompt and the installation entirely.
            if (_context.InstallationDate == null)
            {
                // Declining the prompt returns before any context flag is changed.
                if (OnUserActionRequested(30010, "Installazione aggiornamento",
                    "L'aggiornamento è stato scaricato ed è pronto all'installazione.\n\nSi desidera installarlo ora?") == false)
                {
                    _log.Info("User didn't want to install update.");
                    return;
                }

                // These flags are set only after the user consents and before the install workflow
                // is created, so that workflow sees them. They remain set in the shared context
                // afterwards.
                _context.SilentInstallation = true;
                _context.IsAlwaysBackup = true;
                _context.IsCloseAllProcessAutomatic = true;

                _log.Info("Set SilentInstallation TRUE");
                _log.Info("Set IsAlwaysBackup TRUE");
                _log.Info("Set IsCloseAllProcessAutomatic TRUE");

                Due_AI_UpdateInstallWorkflow installWorkflow = new Due_AI_UpdateInstallWorkflow(_context);
                installWorkflow.Execute();
            }
        }

        /// <summary>
        /// Builds one error document per failed script, holding the file name, script content and
        /// description. It attaches the software info of this instance and submits the report
        /// through the pooled errors manager's async call. Any exception thrown while building or
        /// submitting the report is logged and swallowed, so the caller never sees it.
        /// </summary>
        private void NotifyScriptsSimulationErrors(List<Due_AI_SimulateDatabaseUpdateErrorDescriptor> scriptsInError)
        {
            try
            {
                List<Due_ErrorDocument> docs = new List<Due_ErrorDocument>();
                foreach (Due_AI_SimulateDatabaseUpdateErrorDescriptor scriptInError in scriptsInError)
                {
                    docs.Add(new Due_ErrorDocument()
                    {
                        Name = scriptInError.ScriptFile.Name,
                        Content = scriptInError.ScriptContent,
                        Description = scriptInError.Description
                    });
                }

                Due_ErrorReport report = new Due_ErrorReport();
                report.Instance = _context.DueInfoManager.GetSoftwareInfo();
                report.Documents = docs.ToArray();

                Due_ErrorsManager errorsManager = Due_ManagersPool.GetManager<Due_ErrorsManager>();
                errorsManager.ReportErrorAsync(report);
            }
            catch (Exception ex)
            {
                _log.Error("Can not notify scripts simulation error(s)", ex);
            }
        }
    }
}
