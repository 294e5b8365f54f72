/*
 * Prepares copies of the company and POS databases for a trial run of the update. After checking
 * that the server is configured and reachable and then connecting, it takes full backups of the
 * databases matched by "DD_%" and then "POS_%". It restores each backup under its name plus
 * "_SIMULAZIONE_AGGIORNAMENTO". Each clone name is added to ClonedDatabases right after its
 * restore, and the simulation step later walks that list. A missing configuration, an unreachable
 * server or any exception ends the step with ErrorDescriptor set.
 */
using System;
using System.Collections.Generic;
using Due.Data;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that backs up the company (DD_) and POS (POS_) databases and restores each
    /// backup as "&lt;name&gt;_SIMULAZIONE_AGGIORNAMENTO", listing the clones in ClonedDatabases.
    /// </summary>
    public class Due_AI_CloneCompanyDatabases : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_CloneCompanyDatabases));

        public override string Name
        {
            get { return "Preparazione dei database per la simulazione"; }
        }

        public Due_AI_CloneCompanyDatabases(Due_AI_IContext context) : base(context)
        {
            if (context.ConnectionManager == null) throw new ArgumentException("context.ConnectionManager can not be null");
            if (context.BackupRestoreManager == null) throw new ArgumentException("context.BackupRestoreManager can not be null");
        }

        protected override void InternalExecute()
        {
            // Filled as the clones are made, so that the ones made before a failure are dropped too.
            _context.ClonedDatabases = new List<string>();
            try
            {
                // Both checks end the step early with a descriptor that holds no exception,
                // leaving ClonedDatabases empty.
                if (!_context.IsCompanyDbServerConfigured())
                {
                    ErrorDescriptor = new Due_ErrorDescriptor("Preparazione della simulazione fallita", "I parametri per la connessione al server non sono configurati.", null, null, _log);
                    return;
                }
                if (!_context.CanConnectToCompanyDbServer())
                {
                    ErrorDescriptor = new Due_ErrorDescriptor("Preparazione della simulazione fallita", "Impossibile collegarsi al database.", null, null, _log);
                    return;
                }
                // Connecting happens only after both checks have passed.
                _context.ConnectToCompanyDbServer();

                var backups = new List<Due_DbBackupInfo>();
                // Each call gets a fresh connection from ConnectionManager; company backups are
                // collected before POS ones, so they are restored first.
                backups.AddRange(_context.BackupRestoreManager.ExecuteFullBackupDatabases(_context.ConnectionManager.GetNewSqlConnection(), "DD_%", null));
                backups.AddRange(_context.BackupRestoreManager.ExecuteFullBackupDatabases(_context.ConnectionManager.GetNewSqlConnection(), "POS_%", null));
                foreach (Due_DbBackupInfo backup in backups)
                {
                    // For example, a backup of DD_Shop is restored as
                    // DD_Shop_SIMULAZIONE_AGGIORNAMENTO. Because the suffix is appended, a POS_
                    // database keeps its prefix, which the simulation step uses to choose POS
                    // scripts.
                    string clone = backup.DbName + "_SIMULAZIONE_AGGIORNAMENTO";
                    _context.BackupRestoreManager.ExecuteRestore(_context.ConnectionManager.GetNewSqlConnection(), clone, backup.BackupFileName);
                    // Added only after ExecuteRestore returns, so a restore that throws leaves its
                    // name out of the list.
                    _context.ClonedDatabases.Add(clone);
                    _log.InfoFormat("{0} cloned as {1}", backup.DbName, clone);
                }
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Preparazione della simulazione fallita", "Si è verificato un errore durante la copia dei database.", null, ex, _log);
            }
        }
    }
}
