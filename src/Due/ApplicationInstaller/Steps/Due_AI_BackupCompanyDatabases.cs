/*
 * Asks the backup/restore manager for full backups of the databases selected by the context's
 * BackupDatabasesPattern. It connects through the registry-based provider for the "DUE" instance,
 * and any exception ends the step with ErrorDescriptor set.
 */
using System;
using System.Data.SqlClient;
using Due.Data;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that backs up the company databases whose names match BackupDatabasesPattern.
    /// </summary>
    public class Due_AI_BackupCompanyDatabases : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_BackupCompanyDatabases));

        public override string Name
        {
            get { return "Backup dei database"; }
        }

        public Due_AI_BackupCompanyDatabases(Due_AI_IContext context) : base(context)
        {
            if (context.BackupRestoreManager == null) throw new ArgumentException("context.BackupRestoreManager can not be null");
        }

        protected override void InternalExecute()
        {
            try
            {
                _log.Info("Starting DBs backup...");
                // The connection comes from the "DUE" instance provider, not from
                // ConnectionManager as in the clone step.
                var connection = new Due_SqlRegistryCurrentApplicationInstanceConnectionProvider("DUE").GetNewConnection() as SqlConnection;
                // null goes in the third argument; the returned backup list is ignored here,
                // whereas the clone step restores from it.
                _context.BackupRestoreManager.ExecuteFullBackupDatabases(connection, _context.BackupDatabasesPattern, null);
                _log.Info("DBs backup completed");
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Backup dei database fallito", "Si è verificato un errore durante il backup dei database.", null, ex, _log);
            }
        }
    }
}
