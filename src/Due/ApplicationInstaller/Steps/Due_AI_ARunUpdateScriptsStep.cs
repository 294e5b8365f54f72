using System;
using System.Data.SqlClient;
using System.IO;
using Due.ApplicationInstaller.Utils;
using Due.BootStrapper;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// A step that runs the update scripts on a database, telling of each script as it starts and
    /// as it ends or fails.
    /// </summary>
    public abstract class Due_AI_ARunUpdateScriptsStep : Due_AI_AWorkflowStep
    {
        public event EventHandler<ScriptExecutingEventArgs> ScriptExecuting;
        public event EventHandler<ScriptExecutedEventArgs> ScriptExecuted;
        public event EventHandler<ScriptExecutionErrorEventArgs> ScriptExecutionError;

        protected Due_AI_ARunUpdateScriptsStep(Due_AI_IContext context) : base(context)
        {
            if (context.UpgradeHandler == null) throw new ArgumentException("context.UpgradeHandler can not be null");
            if (context.SqlScriptsManager == null) throw new ArgumentException("context.SqlScriptsManager can not be null");
        }

        /// <summary>
        /// Runs one script on the database of connectionString; returns its failure, or null.
        /// </summary>
        protected Exception ExecuteScript(FileInfo script, string connectionString, string scriptName)
        {
            if (ScriptExecuting != null) ScriptExecuting(this, new ScriptExecutingEventArgs(scriptName));
            try
            {
                using (var connection = new SqlConnection(connectionString))
                    _context.SqlScriptsManager.Execute(script, connection);
            }
            catch (Exception ex)
            {
                if (ScriptExecutionError != null) ScriptExecutionError(this, new ScriptExecutionErrorEventArgs(scriptName));
                return ex;
            }
            if (ScriptExecuted != null) ScriptExecuted(this, new ScriptExecutedEventArgs(scriptName));
            return null;
        }

        /// <summary>
        /// The scripts of the update being installed; with no update in hand (a database update
        /// asked on its own) those of the last downloaded one.
        /// </summary>
        protected FileInfo[] GetUpdateScripts(Due_UpgradeHandler.DbType dbType)
        {
            Due_UpgradeHandler handler = _context.UpgradeHandler;
            FileInfo[] scripts = handler.AvailableUpgrade == null && handler.UpdateSource == Due_UpgradeHandler.UpdateSources.DownloadedPackage
                ? handler.GetDbUpdateScriptsForSpecificSoftwareVersion(handler.GetLastDownloadedUpdateVersion(), dbType)
                : handler.GetCurrentUpdateDbScripts(dbType);
            Array.Sort(scripts, (a, b) => string.CompareOrdinal(a.Name, b.Name));
            return scripts;
        }
    }
}
