namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that runs the installer of the update in hand (downloaded or local).
    /// </summary>
    public class Due_AI_InstallBinUpdate : Due_AI_RunSetup
    {
        public Due_AI_InstallBinUpdate(Due_AI_IContext context)
            : base(context, "Installazione dell'aggiornamento", () => context.UpgradeHandler.GetActualUpdateInstallerPath())
        {
            if (context.UpgradeHandler == null)
                throw new System.ArgumentException("context.UpgradeHandler can not be null");
        }
    }
}
