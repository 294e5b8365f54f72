/*
 * Drives a database update in two phases, an optional backup and then the update step, and reports
 * each stage through numbered info and error messages. When IsAlwaysBackup is set, the backup runs
 * without asking. Otherwise the user is asked, and a refusal goes straight to the update. A failed
 * backup ends the workflow before any update is attempted. Per-script events from the update step
 * are relayed as progress, and a failure tied to a specific script is also sent as an error report
 * built in NotifyScriptError.
 */
using System;
using Due.ApplicationInstaller.Steps;
using Due.ApplicationInstaller.Utils;
using Due.Utils;

namespace Due.ApplicationInstaller.Workflows
{
    public class Due_AI_DatabaseUpdateWorkflow : Due_AI_AWokflow
    {
        public Due_AI_DatabaseUpdateWorkflow(
            Due_AI_IContext context)
            : base(context) {}

        #region IWorkflow Members

        public override void Execute()
        {
            _log.Info("Started");

            // Both branches run the same backup sequence with the same message codes (40008,
            // 40009, 40010). They differ only in whether the user is asked first.
            if (_context.IsAlwaysBackup)
            {
                OnInfo(40008, "Aggiornamento del database", "Backup in corso...");

                Due_AI_BackupSpecifiedDatabase backStep = new Due_AI_BackupSpecifiedDatabase(_context);
                backStep.Execute();
                if (!backStep.Outcome)
                {
                    string errorMessage = backStep.ErrorDescriptor?.Message;
                    var ex = backStep.ErrorDescriptor?.Error;
                    OnError(40009, "Aggiornamento del database", errorMessage, ex);
                    // Returning here means the update step is never created, so a database whose
                    // backup failed is left untouched.
                    return;
                }
                else
                {
                    OnInfo(40010, "Aggiornamento del database", "Backup completato.");
                }
            }
            else if (OnUserActionRequested(40007, "Aggiornamento del database", "Si desidera effettuare il backup del database prima di procedere all'aggiornamento?"))
            {
                OnInfo(40008, "Aggiornamento del database", "Backup in corso...");

                Due_AI_BackupSpecifiedDatabase backStep = new Due_AI_BackupSpecifiedDatabase(_context);
                backStep.Execute();
                if (!backStep.Outcome)
                {
                    string errorMessage = backStep.ErrorDescriptor?.Message;
                    var ex = backStep.ErrorDescriptor?.Error;
                    OnError(40009, "Aggiornamento del database", errorMessage, ex);
                    return;
                }
                else
                {
                    OnInfo(40010, "Aggiornamento del database", "Backup completato.");
                }
            }

            OnInfo(40011, "Aggiornamento del database", "Aggiornamento in corso...");

            Due_AI_UpdateSpecifiedDatabase updateStep = new Due_AI_UpdateSpecifiedDatabase(_context);
            // These three handlers report a script as running, completed or in error, each using
            // the script name as the detail line.
            updateStep.ScriptExecuting += new System.EventHandler<ScriptExecutingEventArgs>(delegate(object sender, ScriptExecutingEventArgs e) {
                OnReportProgress("Aggiornamento in corso...", e.ScriptName, "Esecuzione in corso...");
            });
            updateStep.ScriptExecuted += new System.EventHandler<ScriptExecutedEventArgs>(delegate(object sender, ScriptExecutedEventArgs e) {
                OnReportProgress("Aggiornamento in corso...", e.ScriptName, "Esecuzione completata");
            });
            updateStep.ScriptExecutionError += new System.EventHandler<ScriptExecutionErrorEventArgs>(delegate(object sender, ScriptExecutionErrorEventArgs e) {
                OnReportProgress("Aggiornamento in corso...", e.ScriptName, "ERRORE");
            });

            // The new-action and completion calls bracket Execute, so the per-script progress
            // reports above belong to one multi-step action. Completion is signalled before the
            // outcome is checked.
            OnNewMultiStepAction();
            updateStep.Execute();
            OnMultiStepActionCompletion();

            if (!updateStep.Outcome)
            {
                string errorMessage = updateStep.ErrorDescriptor?.Message;
                var ex = updateStep.ErrorDescriptor?.Error;
                OnError(40012, "Aggiornamento del database", errorMessage, ex);
                // A second, generic message with no exception follows the detailed 40012 one.
                OnError(40013, "Aggiornamento del database", "L'aggiornamento del database è fallito.", null);

                // Support is told only of a failing script: a failure before any script ran (e.g. the
                // scripts folder missing) leaves no "ScriptInError".
                Due_AI_SimulateDatabaseUpdateErrorDescriptor scriptInError = updateStep.ErrorDescriptor?.Context["ScriptInError"] as Due_AI_SimulateDatabaseUpdateErrorDescriptor;
                if (scriptInError != null) NotifyScriptError(scriptInError);
            }
            else
            {
                OnInfo(40014, "Aggiornamento del database", "Aggiornamento completato.");
            }
        }

        /// <summary>
        /// Builds and sends an error report for the failing script, attaching its file name,
        /// content and description as a document. Every stage is guarded, so a reporting problem is
        /// only logged and never hides the update failure already reported.
        /// </summary>
        private void NotifyScriptError(Due_AI_SimulateDatabaseUpdateErrorDescriptor scriptInError)
        {
            try
            {
                var doc = new Errors.Due_ErrorDocument
                {
                    Name = scriptInError.ScriptFile.Name,
                    Content = scriptInError.ScriptContent,
                    Description = scriptInError.Description
                };

                ApplicationInfo.Due_SoftwareInstanceInfo instanceInfo = null;

                try
                {
                    // If licence info cannot be read, a substitute instance is used instead. It is
                    // built from the machine name and this assembly's version, with the exception
                    // text in its description.
                    instanceInfo = _context.DueInfoManager.GetSoftwareInfo();
                }
                catch (Exception innerEx)
                {
                    _log.Error("Licence info not found", innerEx);

                    instanceInfo = new ApplicationInfo.Due_SoftwareInstanceInfo
                    {
                        ClientMachineName = Environment.MachineName,
                        Description = "Informazioni di licenza non disponibili - " + innerEx,
                        Name = "Application Installer",
                        Version = GetType().Assembly.GetName().Version
                    };
                }

                var logContent = string.Empty;

                try
                {
                    // A failure to read the log leaves the report's Log empty rather than
                    // abandoning the report.
                    logContent = Due_LogUtils.GetLogContent();
                }
                catch (Exception innerEx)
                {
                    _log.Error(innerEx);
                }

                // The stack trace is captured here, so it shows the notification call path, not
                // where the script failed. The script's own details travel in Description and the
                // attached document.
                var report = new Errors.Due_ErrorReport
                {
                    Description = scriptInError.Description,
                    ErrorMessage = "Si è verificato un errore durante l'aggiornamento del database.",
                    Id = 40000,
                    Log = logContent,
                    Instance = instanceInfo,
                    Documents = new[] { doc },
                    ErrorStackTrace = new System.Diagnostics.StackTrace().ToString()
                };

                var errMan = Sys.Due_ManagersPool.GetManager<Errors.Due_ErrorsManager>();
                // The return value is not used, so nothing here observes whether delivery
                // succeeded.
                errMan.ReportErrorAsync(report, null);
            }
            catch (Exception ex)
            {
                _log.Error("Can not notify script error", ex);
            }
        }

        #endregion

        #region Fields

        private static readonly log4net.ILog _log =
                log4net.LogManager.GetLogger(typeof(Due_AI_DatabaseUpdateWorkflow));

        #endregion
    }
}
