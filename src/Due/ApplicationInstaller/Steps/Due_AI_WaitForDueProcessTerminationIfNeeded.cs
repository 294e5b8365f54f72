namespace Due.ApplicationInstaller.Steps
{
    /// <summary>
    /// Workflow step that waits until the user has closed the product.
    /// </summary>
    public class Due_AI_WaitForDueProcessTerminationIfNeeded : Due_AI_WaitForProcessTerminationByUserIfNeeded
    {
        public Due_AI_WaitForDueProcessTerminationIfNeeded(Due_AI_IContext context)
            : base(context, context.DueProcessName, context.DueInfoManager.PublicName) { }
    }
}
