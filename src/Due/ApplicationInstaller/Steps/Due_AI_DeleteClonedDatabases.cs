/*
 * Drops the temporary databases listed in the shared context's ClonedDatabases as a workflow step.
 * The constructor rejects a context lacking a connection manager or a backup/restore manager, so
 * InternalExecute can use both without null checks. A null or empty list makes execution do
 * nothing; otherwise it checks that the company server is configured and reachable, connects,
 * opens one connection and drops each cloned database through it in list order. No failure is
 * rethrown: each failing path sets ErrorDescriptor instead.
 */
using System;
using System.Data.SqlClient;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    public class Due_AI_DeleteClonedDatabases : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_DeleteClonedDatabases));

        public override string Name => "Rimozione dei database temporanei";

        public Due_AI_DeleteClonedDatabases(Due_AI_IContext context) : base(context)
        {
            if (context.ConnectionManager == null)
            {
                throw new ArgumentException("context.ConnectionManager can not be null");
            }

            if (context.BackupRestoreManager == null)
            {
                throw new ArgumentException("context.BackupRestoreManager can not be null");
            }
        }
        protected override void InternalExecute()
        {
            try
            {
                if (_context.ClonedDatabases != null && _context.ClonedDatabases.Count > 0)
                {
                    // Configuration and reachability are checked separately, so the recorded error
                    // says which of the two failed.
                    if(!_context.IsCompanyDbServerConfigured())
                        ErrorDescriptor = new Due_ErrorDescriptor("Rimozione dei file temporanei fallita", "I parametri per la connessione al server non sono configurati.", null,null, _log);
                    else
                    {
                        if(!_context.CanConnectToCompanyDbServer())
                            ErrorDescriptor = new Due_ErrorDescriptor("Rimozione dei file temporanei fallita", "Impossibile collegarsi al database.", null, null, _log);
                        else
                        {
                            // The company server connection is made before GetNewConnection is
                            // called.
                            _context.ConnectToCompanyDbServer();
                            _log.Info("Getting new connection...");
                            // The `as` cast gives null if the manager returns anything other than
                            // a SqlConnection; the using block disposes the connection once every
                            // drop has run.
                            using (var sqlConnection =_context.ConnectionManager.GetNewConnection() as SqlConnection)
                            {
                                foreach (var clonedDb in _context.ClonedDatabases)
                                {
                                    _log.Info($"Deleting {clonedDb} database");
                                    _context.BackupRestoreManager.Drop(sqlConnection, clonedDb);
                                    _log.Info($"{clonedDb} database has been deleted");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Rimozione dei file temporanei fallita", "Si è verificato un errore durante il backup dei database", "Si è verificato un errore durante l'eliminazione dei database clonati per la simulazione", ex, _log);
            }
        }
    }
}
