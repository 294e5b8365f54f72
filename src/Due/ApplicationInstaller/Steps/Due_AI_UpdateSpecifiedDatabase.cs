using System;
using System.IO;
using Due.ApplicationInstaller.Utils;
using Due.BootStrapper;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that runs the update scripts of TypeOfDatabaseToUpdate, in name order, on the
    /// database of DatabaseToUpdateConnStr. It stops at the first failing script, which it leaves
    /// in ErrorDescriptor.Context["ScriptInError"].
    /// </summary>
    public class Due_AI_UpdateSpecifiedDatabase : Due_AI_ARunUpdateScriptsStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_UpdateSpecifiedDatabase));

        public override string Name
        {
            get { return "Aggiornamento del database"; }
        }

        public Due_AI_UpdateSpecifiedDatabase(Due_AI_IContext context) : base(context) { }

        protected override void InternalExecute()
        {
            FileInfo[] scripts;
            try
            {
                // A null TypeOfDatabaseToUpdate runs the company scripts.
                scripts = GetUpdateScripts(_context.TypeOfDatabaseToUpdate ?? Due_UpgradeHandler.DbType.Company);
            }
            catch (Exception ex)
            {
                // Failing to gather the scripts gets its own message, before any script runs.
                ErrorDescriptor = new Due_ErrorDescriptor("Aggiornamento del database fallito", "Impossibile preparare l'aggiornamento del database.", null, ex, _log);
                return;
            }

            // Script errors come back as return values. The first one stops the loop, later
            // scripts are not run, and earlier ones are not undone here.
            foreach (FileInfo script in scripts)
            {
                Exception error = ExecuteScript(script, _context.DatabaseToUpdateConnStr, script.Name);
                if (error != null)
                {
                    ErrorDescriptor = new Due_ErrorDescriptor("Aggiornamento del database fallito",
                        string.Format("Si è verificato un errore durante l'esecuzione dello script {0}.", script.Name), null, error, _log);
                    // Unlike the simulation, only one script is stored, under "ScriptInError",
                    // with the descriptor's message as its text.
                    ErrorDescriptor.Context["ScriptInError"] = new Due_AI_SimulateDatabaseUpdateErrorDescriptor(
                        script.Name, ErrorDescriptor.Message, null, error, null, script);
                    return;
                }
            }
        }
    }
}
