using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// Default life rule: an instance is flushed once it has not been used for <see cref="LifeTime"/>
    /// (never, unless <see cref="LifeTime"/> is set)
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ItemHandlerEvaluator : MITEBEX_IItemHandlerEvaluator
    {
        public MITEBEX_ItemHandlerEvaluator()
        {
            LifeTime = TimeSpan.MaxValue;
        }

        public TimeSpan LifeTime { get; set; }

        public bool IsCandidateForFlush(DateTime lastAccess)
        {
            if (LifeTime == TimeSpan.MaxValue)
            {
                return false;
            }
            return DateTime.Now - lastAccess >= LifeTime;
        }
    }
}
