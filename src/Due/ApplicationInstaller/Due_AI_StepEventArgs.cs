using System;

namespace Due.ApplicationInstaller
{
    /// <summary>
    /// A step has started or completed.
    /// </summary>
    public class Due_AI_StepEventArgs : EventArgs
    {
        public Due_AI_AWorkflowStep Step { get; private set; }

        public Due_AI_StepEventArgs(Due_AI_AWorkflowStep step)
        {
            Step = step;
        }
    }
}
