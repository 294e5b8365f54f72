using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Due.Sys;
using log4net;

namespace Due.Data
{
    /// <summary>
    /// Runs a .sql file batch by batch: the batches are separated by lines holding only GO, as in sqlcmd.
    /// </summary>
    public class Due_SqlScriptsManager : Due_BaseManager
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_SqlScriptsManager));

        private const int SCRIPT_TIMEOUT = 900;

        private static readonly Regex BATCH_SEPARATOR = new Regex(@"^[ \t]*GO[ \t]*\r?$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        /// <summary>
        /// Runs the script on a new connection of the <see cref="Due_ConnectionManager"/> of the pool.
        /// </summary>
        public void Execute(FileInfo sqlScript)
        {
            var connectionManager = Due_ManagersPool.GetManager<Due_ConnectionManager>();
            if (connectionManager == null)
            {
                throw new InvalidOperationException("Cannot run a script without a Connection Manager");
            }

            using (IDbConnection connection = connectionManager.GetNewConnection())
            {
                Execute(sqlScript, connection);
            }
        }

        public void Execute(FileInfo sqlScript, IDbConnection connection)
        {
            _log.InfoFormat("Executing script '{0}'...", sqlScript.FullName);

            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            foreach (string batch in SplitBatches(File.ReadAllText(sqlScript.FullName)))
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = batch;
                    command.CommandTimeout = SCRIPT_TIMEOUT;
                    command.ExecuteNonQuery();
                }
            }

            _log.InfoFormat("Script '{0}' executed", sqlScript.Name);
        }

        /// <summary>
        /// The batches of a script, without the GO lines and the blank batches.
        /// </summary>
        private IList<string> SplitBatches(string script)
        {
            return BATCH_SEPARATOR.Split(script).Where(batch => batch.Trim().Length > 0).ToList();
        }
    }
}
