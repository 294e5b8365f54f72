/*
 * Simulates a database update in three phases: clone the company databases, run the update scripts
 * on the clones, then delete the clones. Each phase is a step built on the shared context,
 * executed, and checked through its Outcome. A failure raises OnError events and clears the
 * context's SimulationOutcome. No phase stops the later ones. Per-script progress is forwarded
 * from the simulation step's events. Failed scripts are sent as an error report.
 */
using System;
using System.Collections.Generic;
using log4net;
using Due.ApplicationInstaller.Steps;
using Due.ApplicationInstaller.Utils;
using Due.Sys;
using Due.Errors;

namespace Due.ApplicationInstaller.Workflows
{
	public class Due_AI_ScriptSimulationWorkflow : Due_AI_AWokflow 
	{
		#region Private constants and statics

		private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_ScriptSimulationWorkflow));

		#endregion

		#region Constructor(s)

		public Due_AI_ScriptSimulationWorkflow(Due_AI_IContext context) : base(context)
		{
		}

		#endregion

		#region Override

		public override void Execute()
		{
			_log.Info("Started");

			// SimulationOutcome starts true and is only set to false below. It ends true only if
			// cloning and simulation both succeed.
			_context.SimulationOutcome = true;
			OnInfo(30004, "Simulazione aggiornamento database", "Preparazione alla simulazione in corso...");
			
			Due_AI_CloneCompanyDatabases cloneCompanyDatabasesStep = new Due_AI_CloneCompanyDatabases(_context);
			cloneCompanyDatabasesStep.Execute();
			if (!cloneCompanyDatabasesStep.Outcome)
			{
				// ErrorDescriptor may be null, so the message and the exception fall back to null.
				// With a null message, string.Format yields a newline followed by "Impossibile
				// continuare.".
				string errorMessage = cloneCompanyDatabasesStep.ErrorDescriptor != null ? cloneCompanyDatabasesStep.ErrorDescriptor.Message : null;
				Exception exception = cloneCompanyDatabasesStep.ErrorDescriptor != null ? cloneCompanyDatabasesStep.ErrorDescriptor.Error : null;

				OnError(30005, "Simulazione aggiornamento database", string.Format("{0}\nImpossibile continuare.", errorMessage), exception);

				_context.SimulationOutcome = false;
			}

			OnInfo(30006, "Simulazione aggiornamento database", "Preparazione alla simulazione completata");
			OnInfo(30007, "Simulazione aggiornamento database", "Simulazione in corso...");

			Due_AI_SimulateCompanyDatabasesUpdate simulateCompanyDatabasesUpdateStep = new Due_AI_SimulateCompanyDatabasesUpdate(_context);
			// These handlers turn per-script events into progress rows keyed by script name, with
			// a status for started, completed or failed.
			simulateCompanyDatabasesUpdateStep.ScriptExecuting += delegate(object sender, ScriptExecutingEventArgs e)
			{
				OnReportProgress("Simulazione in corso...", e.ScriptName, "Esecuzione in corso...");
			};
			simulateCompanyDatabasesUpdateStep.ScriptExecuted += delegate(object sender, ScriptExecutedEventArgs e)
			{
				OnReportProgress("Simulazione in corso...", e.ScriptName, "Esecuzione completata");
			};
			simulateCompanyDatabasesUpdateStep.ScriptExecutionError += delegate(object sender, ScriptExecutionErrorEventArgs e)
			{
				OnReportProgress("Simulazione in corso...", e.ScriptName, "* ERRORE *");
			};

			// This call and OnMultiStepActionCompletion bracket Execute, so every progress report
			// from the handlers above is raised between them.
			OnNewMultiStepAction();

			simulateCompanyDatabasesUpdateStep.Execute();

			OnMultiStepActionCompletion();

			if (!simulateCompanyDatabasesUpdateStep.Outcome)
			{
				string errorMessage = simulateCompanyDatabasesUpdateStep.ErrorDescriptor != null ? simulateCompanyDatabasesUpdateStep.ErrorDescriptor.Message : null;
				Exception exception = simulateCompanyDatabasesUpdateStep.ErrorDescriptor != null ? simulateCompanyDatabasesUpdateStep.ErrorDescriptor.Error : null;

				OnError(30008, "Simulazione aggiornamento database", string.Format("{0}\nImpossibile continuare.", errorMessage), exception);
				OnError(30009, "Simulazione aggiornamento database", "Non sarà installato l'aggiornamento a causa di errori durante la simulazione.", null);
				
				// The failing step's error context is expected to carry the failed scripts under
				// the "ScriptsInError" key, as a list of this descriptor type.
				var scriptsInError = (List<Due_AI_SimulateDatabaseUpdateErrorDescriptor>)simulateCompanyDatabasesUpdateStep.ErrorDescriptor.Context["ScriptsInError"];
				NotifyScriptsSimulationErrors(scriptsInError);

                _context.SimulationOutcome = false;
			}

			OnInfo(30009, "Simulazione aggiornamento database", "Simulazione completata.");

			OnInfo(30007, "Simulazione aggiornamento database", "Rimozione dei file temporanei in corso...");

			// Cleanup runs whatever the earlier outcomes were. Its failure is reported but leaves
			// SimulationOutcome unchanged.
			Due_AI_DeleteClonedDatabases deleteClonedDatabasesStep = new Due_AI_DeleteClonedDatabases(_context);
			deleteClonedDatabasesStep.Execute();
			if (!deleteClonedDatabasesStep.Outcome)
			{
				string errorMessage = deleteClonedDatabasesStep.ErrorDescriptor != null ? deleteClonedDatabasesStep.ErrorDescriptor.Message : null;
				Exception exception = deleteClonedDatabasesStep.ErrorDescriptor != null ? deleteClonedDatabasesStep.ErrorDescriptor.Error : null;

				OnError(30008, "Rimozione dei file temporanei", string.Format("{0}", errorMessage), exception);
			}

			OnInfo(30009, "Simulazione aggiornamento database", "Rimozione dei file temporanei completata.");
		}

		#endregion

		#region Private methods
		
		/// <summary>
		/// Builds one error document per failed script from its file name, content and description.
		/// It attaches the context's software info and passes the report to the pooled errors
		/// manager's asynchronous call. Any exception while building or sending, including one from
		/// a null list, is logged and suppressed, so reporting cannot abort the workflow.
		/// </summary>
		private void NotifyScriptsSimulationErrors(List<Due_AI_SimulateDatabaseUpdateErrorDescriptor> scriptsInError)
		{
			try
			{
				List<Due_ErrorDocument> errorDocuments = new List<Due_ErrorDocument>();
				foreach (Due_AI_SimulateDatabaseUpdateErrorDescriptor scriptInError in scriptsInError)
					errorDocuments.Add(new Due_ErrorDocument() { Name = scriptInError.ScriptFile.Name, Content = scriptInError.ScriptContent, Description = scriptInError.Description });

				Due_ErrorReport errorReport = new Due_ErrorReport();
				errorReport.Instance = _context.DueInfoManager.GetSoftwareInfo();
				errorReport.Documents = errorDocuments.ToArray();

				Due_ErrorsManager errorManager = Due_ManagersPool.GetManager<Due_ErrorsManager>();
				errorManager.ReportErrorAsync(errorReport, null);
			}
			catch (Exception e)
			{
				_log.Error("Can not notify scripts simulation error(s)", e);
			}
		}

		#endregion
		
	}
}
