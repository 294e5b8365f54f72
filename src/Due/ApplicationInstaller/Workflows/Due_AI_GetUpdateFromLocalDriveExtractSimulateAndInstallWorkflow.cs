namespace Due.ApplicationInstaller.Workflows
{
    /// <summary>
    /// Installs an update from a local package after rehearsing its scripts on copies of the
    /// company databases.
    /// </summary>
    public class Due_AI_GetUpdateFromLocalDriveExtractSimulateAndInstallWorkflow : Due_AI_GetUpdateFromLocalDriveExtractAndInstallWorkflow
    {
        public Due_AI_GetUpdateFromLocalDriveExtractSimulateAndInstallWorkflow(Due_AI_IContext context, string updatePackagePath)
            : base(context, updatePackagePath) { }

        protected override bool SimulateScripts
        {
            get { return true; }
        }
    }
}
