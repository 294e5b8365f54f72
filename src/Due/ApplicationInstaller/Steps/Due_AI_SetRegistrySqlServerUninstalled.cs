/*
 * Records that SQL Server was uninstalled by writing true to the registry-backed setting
 * SqlServerUninstalled in the ApplicationInstaller section. Any failure while writing is caught
 * and stored as ErrorDescriptor rather than thrown.
 */
using System;
using Due.ApplicationInstaller.Utils;
using Due.Net;
using Due.Utils;

namespace Due.ApplicationInstaller.Steps
{
    public class Due_AI_SetRegistrySqlServerUninstalled
        : Due_AI_AWorkflowStep
    {
        #region IWorkflowStep Members

        public override string Name => "Configurazione del PC";

        #endregion

        #region Ctor

        public Due_AI_SetRegistrySqlServerUninstalled(Due_AI_IContext context)
            : base(context) {}

        #endregion

        #region Overrides of Due_AI_AWorkflowStep

        protected override void InternalExecute()
        {
            try
            {
                // Writes true without checking the current value.
                Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "SqlServerUninstalled", true);
            }
            catch (Exception ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Configurazione del PC", "Si è verificato un problema durante la configurazione del PC.", null, ex, _log);
            }
        }

        #endregion

        #region Fields

        private static readonly log4net.ILog _log
            = log4net.LogManager.GetLogger(typeof (Due_AI_SetRegistrySqlServerUninstalled));

        #endregion
    }
}
