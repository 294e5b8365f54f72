/*
 * Checks the POS database in two steps: it creates the database if it does not exist, then runs
 * the update step against it, reporting progress to the host through OnInfo, OnError and
 * OnReportProgress. If creation fails, the workflow reports the error and stops before any update.
 * The connection string must be stored on the shared context before the update step is built,
 * since that step reads it from the same context. When the update fails and its error descriptor
 * names the failed script, an error report carrying that script, the log and instance data is sent
 * asynchronously.
 */
using System;
using Due.ApplicationInstaller.Utils;
using Due.ApplicationInstaller.Steps;
using Due.Sys;
using Due.Errors;
using System.Diagnostics;
using Due.Utils;
using Due.ApplicationInfo;
using Due.Data;
using log4net;
namespace Due.ApplicationInstaller.Workflows
{
    public class Due_AI_CheckPosDb : Due_AI_AWokflow
    {
        #region C O S T R U T T O R E

        public Due_AI_CheckPosDb(Due_AI_IContext context)
            : base(context)
        {

        }

        #endregion

        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_CheckPosDb));

        public override void Execute()
        {

            _log.Info("Started");

            OnInfo(0, "Verifica del database POS", "Verifica in corso...");

            // Both steps share this workflow's context, so values set on it here are seen by later
            // steps.
            Due_AI_CreateDbIfNotExists createDbStep = new Due_AI_CreateDbIfNotExists(_context);
            createDbStep.Execute();
            if (!createDbStep.Outcome)
            {
                // The descriptor may be null, in which case the error is raised with null message
                // and error.
                OnError(40009, "Verifica del database POS", createDbStep.ErrorDescriptor == null ? null : createDbStep.ErrorDescriptor.Message, createDbStep.ErrorDescriptor == null ? null : createDbStep.ErrorDescriptor.Error);
                return;
            }

            OnInfo(40010, "Verifica del database POS", "Verifica completata.");

            // Points the update at the database just checked, using the same instance, name and
            // credentials that were used to create it.
            this._context.DatabaseToUpdateConnStr = Due_DbUtils.GetNewSqlConnectionString(
                this._context.TargetInstanceName,
                this._context.DbNameToCreate,
                this._context.UserNameToCreateDb,
                this._context.PasswordToCreateDb);

            OnInfo(0, "Aggiornamento del database POS", "Aggiornamento in corso...");

            Due_AI_UpdateSpecifiedDatabase updateStep = new Due_AI_UpdateSpecifiedDatabase(_context);
            // Each per-script event is turned into a progress line, so the host can follow the
            // update one script at a time.
            updateStep.ScriptExecuting += new EventHandler<ScriptExecutingEventArgs>(updateStep_ScriptExecuting);
            updateStep.ScriptExecuted += new EventHandler<ScriptExecutedEventArgs>(updateStep_ScriptExecuted);
            updateStep.ScriptExecutionError += new EventHandler<ScriptExecutionErrorEventArgs>(updateStep_ScriptExecutionError);

            // Opened before Execute so every script event raised during the update falls inside
            // this multi-step action; it is closed even when the update fails, before the outcome
            // is checked.
            OnNewMultiStepAction();

            updateStep.Execute();

            OnMultiStepActionCompletion();

            if (!updateStep.Outcome)
            {
                OnError(40009, "Aggiornamento del database POS", updateStep.ErrorDescriptor == null ? null : updateStep.ErrorDescriptor.Message, updateStep.ErrorDescriptor == null ? null : updateStep.ErrorDescriptor.Error);
                // The as cast yields null when the entry is not a script error descriptor, and
                // then no report is sent.
                var scriptInError = updateStep.ErrorDescriptor == null ? null : updateStep.ErrorDescriptor.Context["ScriptInError"] as Due_AI_SimulateDatabaseUpdateErrorDescriptor;
                if (scriptInError != null) NotifyScriptError(scriptInError);
                return;
            }

            OnInfo(0, "Aggiornamento del database POS", "Aggiornamento completato.");

        }

        private void NotifyScriptError(Due_AI_SimulateDatabaseUpdateErrorDescriptor scriptInError)
        {
            // Any failure while building or sending the report is only logged, so it never
            // replaces the error already raised by Execute.
            try
            {
                Due_ErrorDocument errorDoc = new Due_ErrorDocument();
                errorDoc.Name = scriptInError.ScriptFile.Name;
                errorDoc.Content = scriptInError.ScriptContent;
                errorDoc.Description = scriptInError.Description;


                Due_SoftwareInstanceInfo softInfo = null;
                try
                {
                    softInfo = this._context.DueInfoManager.GetSoftwareInfo();
                }
                catch (Exception licEx)
                {
                    // A placeholder instance is built from the machine name, the exception text
                    // and this assembly's version, so the report can still be sent without licence
                    // data.
                    _log.Error("Licence info not found", licEx);
                    softInfo = new Due_SoftwareInstanceInfo();
                    softInfo.ClientMachineName = System.Environment.MachineName;
                    softInfo.Description = "Informazioni di licenza non disponibili - " + licEx.ToString();
                    softInfo.Name = "Application Installer";
                    softInfo.Version = this.GetType().Assembly.GetName().Version;
                }

                // Stays empty when the log cannot be read, so the report is still sent, only
                // without log content.
                string logContent = string.Empty;
                try
                {
                    logContent = Due_LogUtils.GetLogContent();
                }
                catch (Exception lex)
                {
                    _log.Error(lex);
                }


                Due_ErrorReport report = new Due_ErrorReport();

                report.Description = scriptInError.Description;
                report.ErrorMessage = "Si è verificato un errore durante l'aggiornamento del database.";
                report.Id = 40000;

                report.Log = logContent;
                report.Instance = softInfo;
                report.Documents = new Due_ErrorDocument[] { errorDoc };

                // Captures the current reporting call stack, not the stack of the failed script.
                report.ErrorStackTrace = new StackTrace().ToString();

                Due_ErrorsManager man = Due_ManagersPool.GetManager<Due_ErrorsManager>();
                // Asynchronous; errors thrown synchronously by this call are caught by the outer
                // handler.
                man.ReportErrorAsync(report, null);
                

            }
            catch (Exception ex)
            {
                _log.Error("Can not notify script error", ex);
            }

        }

        /// <summary>
        /// The three handlers differ only in the status text shown next to the script name.
        /// </summary>
        void updateStep_ScriptExecuting(object sender, ScriptExecutingEventArgs e)
        {
            OnReportProgress(
                "Aggiornamento in corso...",
                e.ScriptName,
                "Esecuzione in corso..."
                );
        }

        void updateStep_ScriptExecuted(object sender, ScriptExecutedEventArgs e)
        {
            OnReportProgress(
                "Aggiornamento in corso...",
                e.ScriptName,
                "Esecuzione completata"
                );
        }

        /// <summary>
        /// Only marks the script as failed in the progress display; the failure itself is handled
        /// after Execute returns.
        /// </summary>
        void updateStep_ScriptExecutionError(object sender, ScriptExecutionErrorEventArgs e)
        {
            OnReportProgress(
                "Aggiornamento in corso...",
                e.ScriptName,
                "ERRORE"
                );
        }
    }

}
