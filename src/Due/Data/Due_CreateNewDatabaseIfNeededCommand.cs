/*
 * Creates a SQL Server database by name when one by that name does not exist yet. Callers pass
 * either a Hashtable or four strings. The string overload packs its arguments into a Hashtable and
 * hands it to the Hashtable overload. That overload checks each value, connects to the instance's
 * master database and runs the script held in settings, whose default creates the database only
 * when sys.databases has no row with that name.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Due.Sys;
using Due.Utils;
using Due_DbUtils.Properties;
using log4net;

namespace Due.Data
{
    public sealed class Due_CreateNewDatabaseIfNeededCommand : Due_ICommand<Hashtable> { 

        #region Private Fields

        private static ILog _log = LogManager.GetLogger(typeof(Due_CreateNewDatabaseIfNeededCommand));

        #endregion

        #region Constructors

        public Due_CreateNewDatabaseIfNeededCommand()
        {
        }

        #endregion

        #region ICommand<Hashtable> Members

        public void Execute(Hashtable parameters)
        {
            if (_log.IsDebugEnabled)
                _log.Debug("Executing sql scripts...");

            // Values are checked in the order instance, database, user, password. The first one
            // that fails the content check stops execution with an InvalidOperationException
            // naming the values already read.
            string instanceName = Due_HashtableUtils.SafeGet(parameters, "instanceName", null as string);
            if (!Due_StringUtils.HasContent(instanceName))
                throw new InvalidOperationException("Cannot execute a sql script without a valid Sql Server instance name");

            string dbName = Due_HashtableUtils.SafeGet(parameters, "dbName", null as string);
            if (!Due_StringUtils.HasContent(dbName))
                throw new InvalidOperationException(string.Format("Cannot execute a sql script on instance '{0}' without a valid Sql Server database name", instanceName));

            string uid = Due_HashtableUtils.SafeGet(parameters, "uid", null as string);
            if (!Due_StringUtils.HasContent(uid))
                throw new InvalidOperationException(string.Format("Cannot execute a sql script on '{0}\\{1}' without a valid Sql Server username", instanceName, dbName));

            string pwd = Due_HashtableUtils.SafeGet(parameters, "pwd", null as string);
            if (!Due_StringUtils.HasContent(pwd))
                throw new InvalidOperationException(string.Format("User '{2}' cannot execute a sql script on '{0}\\{1}' without a valid Sql Server password", instanceName, dbName, uid));

            // Connects to master rather than dbName because the target database may not exist yet.
            using (SqlConnection conn = new SqlConnection(Due_DbUtils.GetNewSqlConnectionString(instanceName, "master", uid, pwd)))
            {
                conn.Open();

                using (SqlCommand command = conn.CreateCommand())
                {
                    command.CommandText = Settings.Default.CreateDatabaseIfNotExistsScript;
                    // The name is passed as a parameter. The default script quotes it with
                    // QUOTENAME and builds CREATE DATABASE dynamically, since that statement does
                    // not take a variable as the name.
                    Due_DbUtils.AddParameter<string>(command, "@DatabaseName", dbName, DbType.String);

                    // No result is read. With the default script, an existing database makes the
                    // call a no-op, so repeating it does nothing.
                    command.ExecuteNonQuery();
                }
            }
        }

        #endregion

        #region Public Methods

        public void Execute(string instanceName, string dbName, string uid, string pwd)
        {
            Hashtable parameters = new Hashtable();

            // These keys must match the names the Hashtable overload looks up, or its validation
            // rejects the call.
            parameters.Add("instanceName", instanceName);
            parameters.Add("dbName", dbName);
            parameters.Add("uid", uid);
            parameters.Add("pwd", pwd);

            this.Execute(parameters);
        }

        #endregion
    }
}
