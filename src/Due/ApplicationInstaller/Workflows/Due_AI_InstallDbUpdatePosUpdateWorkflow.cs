/*
 * Runs an unattended update. It forces silent mode, automatic backups and automatic process
 * closing on the shared context, and runs the update install workflow. Only if installation
 * succeeded does it update the company database and then the POS database. Each later workflow
 * reads its target from the same context, so the server, user, database name, connection string
 * and database type are written onto the context before the workflow that uses them is created.
 * The POS database name is derived from the company database name read from the registry.
 */
using Due.ApplicationInstaller.Steps;
using Due.BootStrapper;
using Due.Data;
using Due.Utils;
using log4net;
using System;

namespace Due.ApplicationInstaller.Workflows
{
    public class Due_AI_InstallDbUpdatePosUpdateWorkflow : Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_InstallDbUpdatePosUpdateWorkflow));

        public Due_AI_InstallDbUpdatePosUpdateWorkflow(Due_AI_IContext context) : base(context)
        {
        }

        public override void Execute()
        {
            // These flags go on the context before the install workflow is built, because that
            // workflow receives the same context.
            _context.SilentInstallation = true;
            _context.IsAlwaysBackup = true;
            _context.IsCloseAllProcessAutomatic = true;
            _log.Info("Set SilentInstallation TRUE");
            _log.Info("Set IsAlwaysBackup TRUE");
            _log.Info("Set IsCloseAllProcessAutomatic TRUE");


            Due_AI_UpdateInstallWorkflow updateInstallWorkflow = new Due_AI_UpdateInstallWorkflow(_context);
            updateInstallWorkflow.Execute();

            // A failed installation skips both database updates.
            if (!_context.IsInstallationOk)
            {
                return;
            }

            _log.Info("Update database Company...");
            _context.TypeOfDatabaseToUpdate = global::Due.BootStrapper.Due_UpgradeHandler.DbType.Company;
            _log.Debug("Retrieving server settings from registry...");
            _context.TargetInstanceName = Due_SettingsUtils.GetConfigurationValueFromRegistry("DUE", "server");
            _log.Debug($"server = {_context.TargetInstanceName}");
            _log.Debug("Retrieving user name settings from registry...");
            _context.UserNameToCreateDb = Due_SettingsUtils.GetConfigurationValueFromRegistry("DUE", "username");
            _log.Debug($"user name = {_context.UserNameToCreateDb}");
            _context.PasswordToCreateDb = "PASSWORD_PLACEHOLDER";
            _log.Debug("Retrieving password settings from registry...");
            _context.DbNameToCreate = Due_SettingsUtils.GetConfigurationValueFromRegistry("DUE", "AziendaPredefinitaPuntoCassa");
            _log.Debug($"database = {_context.DbNameToCreate}");
            // The connection string combines the server, database, user and password just placed
            // on the context, and the company update workflow reads it from
            // DatabaseToUpdateConnStr.
            _context.DatabaseToUpdateConnStr = Due_DbUtils.GetNewSqlConnectionString(_context.TargetInstanceName, _context.DbNameToCreate, _context.UserNameToCreateDb, _context.PasswordToCreateDb);
            _log.InfoFormat("resulting connectionstring built for server {0}, database {1}", _context.TargetInstanceName, _context.DbNameToCreate);
            Due_AI_DatabaseUpdateWorkflow dbWorkflow = new Due_AI_DatabaseUpdateWorkflow(_context);
            dbWorkflow.Execute();

            _log.Info("Update database POS...");
            _context.TypeOfDatabaseToUpdate = Due.BootStrapper.Due_UpgradeHandler.DbType.POS;
            // For example, "XYZDEMO" with no idCassa in the registry becomes "POS_DEMO_0". A name
            // of three characters or fewer is left unchanged.
            if (_context.DbNameToCreate.Length > 3)
                _context.DbNameToCreate = "POS_" + _context.DbNameToCreate.Substring(3) + "_" + (!String.IsNullOrEmpty(Due_SettingsUtils.GetConfigurationValueFromRegistry("DUE", "idCassa")) ? Due_SettingsUtils.GetConfigurationValueFromRegistry("DUE", "idCassa") : "0");
            _log.Debug($"database = {_context.DbNameToCreate}");
            // The POS check reuses the server, user and password set for the company update. Only
            // the type and database name change.
            var dbWorkflowPos = new Due_AI_CheckPosDb(_context);
            dbWorkflowPos.Execute();
        }

    }

}
