using System;
using System.Data.SqlClient;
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
    public class Due_AI_UpdateSpecifiedDatabase : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_UpdateSpecifiedDatabase));

        public event EventHandler<ScriptExecutingEventArgs> ScriptExecuting;
        public event EventHandler<ScriptExecutedEventArgs> ScriptExecuted;
        public event EventHandler<ScriptExecutionErrorEventArgs> ScriptExecutionError;

        public override string Name
        {
            get { return "Aggiornamento del database"; }
        }

        public Due_AI_UpdateSpecifiedDatabase(Due_AI_IContext context) : base(context)
        {
            if (context.UpgradeHandler == null) throw new ArgumentException("context.UpgradeHandler can not be null");
            if (context.SqlScriptsManager == null) throw new ArgumentException("context.SqlScriptsManager can not be null");
        }

        protected override void InternalExecute()
        {
            FileInfo[] scripts;
            try
            {
                scripts = GetUpdateScripts(_context, _context.TypeOfDatabaseToUpdate ?? Due_UpgradeHandler.DbType.Company);
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Aggiornamento del database fallito", "Impossibile preparare l'aggiornamento del database.", null, ex, _log);
                return;
            }

            foreach (FileInfo script in scripts)
            {
                if (ScriptExecuting != null) ScriptExecuting(this, new ScriptExecutingEventArgs(script.Name));
                try
                {
                    using (var connection = new SqlConnection(_context.DatabaseToUpdateConnStr))
                        _context.SqlScriptsManager.Execute(script, connection);
                }
                catch (Exception ex)
                {
                    if (ScriptExecutionError != null) ScriptExecutionError(this, new ScriptExecutionErrorEventArgs(script.Name));
                    ErrorDescriptor = new Due_ErrorDescriptor("Aggiornamento del database fallito",
                        string.Format("Si è verificato un errore durante l'esecuzione dello script {0}.", script.Name), null, ex, _log);
                    ErrorDescriptor.Context["ScriptInError"] = new Due_AI_SimulateDatabaseUpdateErrorDescriptor(
                        script.Name, ErrorDescriptor.Message, null, ex, null, script);
                    return;
                }
                if (ScriptExecuted != null) ScriptExecuted(this, new ScriptExecutedEventArgs(script.Name));
            }
        }

        /// <summary>
        /// The scripts of the update being installed; with no update in hand (a database update
        /// asked on its own) those of the last downloaded one.
        /// </summary>
        internal static FileInfo[] GetUpdateScripts(Due_AI_IContext context, Due_UpgradeHandler.DbType dbType)
        {
            Due_UpgradeHandler handler = context.UpgradeHandler;
            FileInfo[] scripts = handler.AvailableUpgrade == null && handler.UpdateSource == Due_UpgradeHandler.UpdateSources.DownloadedPackage
                ? handler.GetDbUpdateScriptsForSpecificSoftwareVersion(handler.GetLastDownloadedUpdateVersion(), dbType)
                : handler.GetCurrentUpdateDbScripts(dbType);
            Array.Sort(scripts, (a, b) => string.CompareOrdinal(a.Name, b.Name));
            return scripts;
        }
    }
}
