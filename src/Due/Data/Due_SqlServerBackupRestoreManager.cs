/*
 * Runs SQL Server backup, restore and drop commands on a connection the caller supplies, opening
 * it first when needed and never disposing it. The backup and restore scripts and every timeout
 * come from the Due_DbUtils settings, while the drop script is built in here. Each public method
 * gets its command from NewCommand, binds named parameters, runs it and disposes the command
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Due.Sys;
using Due.Utils;
using log4net;
using DbSettings = global::Due_DbUtils.Properties.Settings;

namespace Due.Data
{
    /// <summary>
    /// Backs up, restores and drops SQL Server databases with the scripts of the Due_DbUtils settings.
    /// </summary>
    public class Due_SqlServerBackupRestoreManager : Due_BaseManager
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_SqlServerBackupRestoreManager));

        /// <summary>
        /// SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects other sessions so the
        /// drop can proceed. QUOTENAME wraps the name in brackets. EXEC of a built string is needed
        /// because ALTER and DROP DATABASE take no variable as the database name.
        /// </summary>
        private const string DROP_DATABASE_SCRIPT =
            "DECLARE @statement NVARCHAR(MAX) = 'ALTER DATABASE ' + QUOTENAME(@DbName) + ' SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE ' + QUOTENAME(@DbName); EXEC(@statement)";

        /// <summary>
        /// Backs up every database whose name is LIKE <paramref name="dbNameLikePattern"/> into
        /// <paramref name="backupFolder"/> (the server's default backup folder when empty).
        /// </summary>
        public IEnumerable<Due_DbBackupInfo> ExecuteFullBackupDatabases(SqlConnection connection, string dbNameLikePattern, string backupFolder)
        {
            _log.InfoFormat("Backing up databases like '{0}' to '{1}'...", dbNameLikePattern, backupFolder);

            var backups = new List<Due_DbBackupInfo>();
            using (SqlCommand command = NewCommand(connection, DbSettings.Default.BackupDatabasesScript, DbSettings.Default.BackupTimeout))
            {
                command.Parameters.AddWithValue("@fileNamePattern", dbNameLikePattern);
                // The folder ends with exactly one backslash: both D:\Bak\ and D:\Bak become
                // D:\Bak\. When HasContent rejects the folder, an empty string is passed instead.
                command.Parameters.AddWithValue("@path", Due_StringUtils.HasContent(backupFolder) ? backupFolder.TrimEnd('\\') + "\\" : string.Empty);
                // The timestamp passed to the script is taken from local time at the moment of the
                // call.
                command.Parameters.AddWithValue("@fileDate", Due_DateUtils.GetCompactReverseDateTime(DateTime.Now));
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each row returned by the script is one backup. Both columns are cast
                        // directly to string, so a NULL in either throws InvalidCastException.
                        backups.Add(new Due_DbBackupInfo { DbName = (string)reader["DB_NAME"], BackupFileName = (string)reader["BACKUP_FILE_NAME"] });
                    }
                }
            }

            // The rows are all read before returning, so the reader is already closed and the
            // connection can run other commands.
            return backups;
        }

        /// <summary>
        /// Restores a backup as a new database named <paramref name="newDbName"/>.
        /// </summary>
        public void ExecuteRestore(SqlConnection connection, string newDbName, string backupFilePath)
        {
            _log.InfoFormat("Restoring '{0}' as database '{1}'...", backupFilePath, newDbName);

            using (SqlCommand command = NewCommand(connection, DbSettings.Default.RestoreDatabaseScript, DbSettings.Default.RestoreTimeout))
            {
                command.Parameters.AddWithValue("@BackupPath", backupFilePath);
                command.Parameters.AddWithValue("@NewDBName", newDbName);
                command.ExecuteNonQuery();
            }
        }

        public void Drop(SqlConnection connection, string dbName)
        {
            _log.InfoFormat("Dropping database '{0}'...", dbName);

            // Drop reuses the restore timeout setting.
            using (SqlCommand command = NewCommand(connection, DROP_DATABASE_SCRIPT, DbSettings.Default.RestoreTimeout))
            {
                command.Parameters.AddWithValue("@DbName", dbName);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Shared by all three operations. The connection is opened only when it is not already
        /// Open, and the caller disposes the returned command.
        /// </summary>
        private static SqlCommand NewCommand(SqlConnection connection, string script, int timeout)
        {
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }

            SqlCommand command = connection.CreateCommand();
            command.CommandText = script;
            command.CommandTimeout = timeout;
            return command;
        }
    }
}
