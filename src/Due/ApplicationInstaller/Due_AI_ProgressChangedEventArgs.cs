/*
 * Carries the step reporting progress and its percentage, as the demo step builds from each
 * download progress change.
 */
using System;

namespace Due.ApplicationInstaller
{
    /// <summary>
    /// Progress of the running step, in percent.
    /// </summary>
    public class Due_AI_ProgressChangedEventArgs : EventArgs
    {
        public Due_AI_AWorkflowStep Step { get; private set; }
        public int ProgressPercentage { get; private set; }

        public Due_AI_ProgressChangedEventArgs(Due_AI_AWorkflowStep step, int percentage)
        {
            Step = step;
            ProgressPercentage = percentage;
        }
    }
}
