/*
 * Applies the update scripts to each clone made by the clone step. For each clone it takes the
 * "DUE" instance's connection string and swaps its catalog for the clone's name. Scripts run in
 * the ordinal file-name order that GetUpdateScripts returns, and a failing script does not stop
 * the ones after it. After the loop, collected failures or a general exception produce one
 * ErrorDescriptor whose Context holds the list, which may be empty.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Due.ApplicationInstaller.Utils;
using Due.BootStrapper;
using Due.Data;
using Due.Utils;
using log4net;

namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that runs the update scripts on every cloned database (POS scripts on the POS
    /// clones, company scripts on the others). Every failing script is collected in
    /// ErrorDescriptor.Context["ScriptsInError"].
    /// </summary>
    public class Due_AI_SimulateCompanyDatabasesUpdate : Due_AI_ARunUpdateScriptsStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_SimulateCompanyDatabasesUpdate));

        public override string Name
        {
            get { return "Simulazione dell'aggiornamento dei database"; }
        }

        public Due_AI_SimulateCompanyDatabasesUpdate(Due_AI_IContext context) : base(context) { }

        protected override void InternalExecute()
        {
            var scriptsInError = new List<Due_AI_SimulateDatabaseUpdateErrorDescriptor>();
            Exception failure = null;
            try
            {
                // With no clones list the method returns at once and no descriptor is set.
                if (_context.ClonedDatabases == null) return;
                foreach (string clone in _context.ClonedDatabases)
                {
                    // Clone names keep the source name as prefix, so POS_ clones get POS scripts
                    // and every other clone, DD_ ones included, gets company scripts.
                    var dbType = clone.StartsWith("POS_", StringComparison.OrdinalIgnoreCase) ? Due_UpgradeHandler.DbType.POS : Due_UpgradeHandler.DbType.Company;
                    // A provider connection is created per clone only to read its connection
                    // string; InitialCatalog is then pointed at the clone.
                    var builder = new SqlConnectionStringBuilder(new Due_SqlRegistryCurrentApplicationInstanceConnectionProvider("DUE").GetNewConnection().ConnectionString);
                    builder.InitialCatalog = clone;

                    foreach (FileInfo script in GetUpdateScripts(dbType))
                    {
                        // For example, clone DD_Shop_SIMULAZIONE_AGGIORNAMENTO and script 001.sql
                        // give "DD_Shop_SIMULAZIONE_AGGIORNAMENTO - 001.sql", the name used in the
                        // script events and the error entry.
                        string scriptName = string.Format("{0} - {1}", clone, script.Name);
                        Exception error = ExecuteScript(script, builder.ConnectionString, scriptName);
                        // ExecuteScript returns the exception instead of throwing, so the loop
                        // moves on to the next script.
                        if (error != null)
                            scriptsInError.Add(new Due_AI_SimulateDatabaseUpdateErrorDescriptor(scriptName,
                                string.Format("Errore nello script {0} sul database {1}.", script.Name, clone), error.Message, error, _log, script));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception outside ExecuteScript stops all remaining clones, but the errors
                // already collected are kept.
                failure = ex;
            }

            // The workflow reads the list from the descriptor of any failure, so it is always there.
            if (failure != null || scriptsInError.Count > 0)
            {
                // A general failure takes precedence for both message and exception. Otherwise the
                // message counts the failed scripts, for example "3 script …", and the exception
                // of the first failing script is attached.
                ErrorDescriptor = new Due_ErrorDescriptor("Simulazione dell'aggiornamento fallita",
                    failure != null ? "Si è verificato un errore durante la simulazione dell'aggiornamento."
                        : string.Format("{0} script non sono stati eseguiti correttamente.", scriptsInError.Count),
                    null, failure ?? scriptsInError[0].Error, _log);
                ErrorDescriptor.Context["ScriptsInError"] = scriptsInError;
            }
        }
    }
}
