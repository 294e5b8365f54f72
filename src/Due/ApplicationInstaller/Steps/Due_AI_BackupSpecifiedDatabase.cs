/*
 * Backs up the one database named by the InitialCatalog of the context's DatabaseToUpdateConnStr,
 * reaching its server through that same connection string. Any exception, including a malformed
 * connection string, ends the step with ErrorDescriptor set.
 */
using System;
using System.Data.SqlClient;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that backs up the database of DatabaseToUpdateConnStr.
    /// </summary>
    public class Due_AI_BackupSpecifiedDatabase : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_BackupSpecifiedDatabase));

        public override string Name
        {
            get { return "Backup del database"; }
        }

        public Due_AI_BackupSpecifiedDatabase(Due_AI_IContext context) : base(context)
        {
            if (context.BackupRestoreManager == null) throw new ArgumentException("context.BackupRestoreManager can not be null");
        }

        protected override void InternalExecute()
        {
            try
            {
                // For example, "Data Source=.;Initial Catalog=Shop" yields "Shop"; a string the
                // builder cannot parse throws here and is caught below.
                string database = new SqlConnectionStringBuilder(_context.DatabaseToUpdateConnStr).InitialCatalog;
                _log.InfoFormat("Backing up database {0}...", database);
                // The bare database name is passed in the parameter that the company backup step
                // fills with a pattern.
                _context.BackupRestoreManager.ExecuteFullBackupDatabases(new SqlConnection(_context.DatabaseToUpdateConnStr), database, null);
                _log.Info("Database backup completed");
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Backup del database fallito", "Si è verificato un errore durante il backup del database.", null, ex, _log);
            }
        }
    }
}
