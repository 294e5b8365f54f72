using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// Default life rule: a loaded instance is never flushed
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ItemHandlerEvaluator : MITEBEX_IItemHandlerEvaluator
    {
        public bool IsCandidateForFlush(DateTime lastAccess)
        {
            return false;
        }
    }
}
