/*
 * Installs a demo that the decompress step has unpacked. It searches Demo.LocalFolderPath and its
 * subfolders for .bak files and restores the first one found under Demo.DatabaseName, through the
 * connection of the "DUE" instance. A package with no backup, or any exception, ends the step with
 * ErrorDescriptor set.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using Due.Data;
using Due.DemoManagement;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that restores the database backup of an unpacked demo as its database,
    /// creating it or replacing the one of an earlier install.
    /// </summary>
    public class Due_AI_InstallOrRestoreDemo : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_InstallOrRestoreDemo));

        private readonly Demo _demo;

        public override string Name
        {
            get { return "Installazione della demo"; }
        }

        public Due_AI_InstallOrRestoreDemo(Due_AI_IContext context, Demo demo) : base(context)
        {
            if (context.BackupRestoreManager == null) throw new ArgumentException("context.BackupRestoreManager can not be null");
            _demo = demo;
        }

        protected override void InternalExecute()
        {
            try
            {
                // When the package holds several .bak files, only the first one GetFiles returns
                // is restored.
                string[] backups = Directory.GetFiles(_demo.LocalFolderPath, "*.bak", SearchOption.AllDirectories);
                // An empty result is reported without an exception, so the descriptor carries only
                // the message.
                if (backups.Length == 0)
                {
                    ErrorDescriptor = new Due_ErrorDescriptor("Gestione delle demo", string.Format("Il pacchetto della demo {0} non contiene il database.", _demo.Name), null, null, _log);
                    return;
                }
                _log.InfoFormat("Restoring {0} as {1}...", backups[0], _demo.DatabaseName);
                // Like the company backup step, this uses the registry provider for "DUE" rather
                // than ConnectionManager.
                var connection = new Due_SqlRegistryCurrentApplicationInstanceConnectionProvider("DUE").GetNewConnection() as SqlConnection;
                _context.BackupRestoreManager.ExecuteRestore(connection, _demo.DatabaseName, backups[0]);
                _log.InfoFormat("Demo {0} installed", _demo.Name);
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Gestione delle demo", string.Format("Si è verificato un problema durante l'installazione della demo {0}.", _demo.Name), null, ex, _log);
            }
        }
    }
}
