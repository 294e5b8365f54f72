/*
 * Records a named step's start and completion times. Started and Completed turn true once the
 * matching timestamp is set.
 */
using System;

namespace DueApplicationInstaller.Due.ApplicationInstaller.Utils
{
    public class Due_AI_StepInfo
    {
        public string Name { get; private set; }
        public bool Started => StartedAt != null;
        public DateTime? StartedAt { get; set; }
        public bool Completed => CompletedAt != null;
        public DateTime? CompletedAt { get; set; }

        public Due_AI_StepInfo(string name)
        {
            Name = name;
        }
    }
}
