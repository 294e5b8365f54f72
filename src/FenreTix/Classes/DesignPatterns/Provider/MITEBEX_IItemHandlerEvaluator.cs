using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// The life rule of an item handler: tells when its loaded instance may be flushed
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IItemHandlerEvaluator
    {
        bool IsCandidateForFlush(DateTime lastAccess);
    }
}
