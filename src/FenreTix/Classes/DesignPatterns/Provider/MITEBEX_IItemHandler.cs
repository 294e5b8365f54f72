using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DesignPatterns.Factory;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// Holds an item produced by a provider: its code, its live instance and its state in the cache
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IItemHandler
    {
        MITEBEX_ICode Code { get; }

        MITEBEX_IFactoryGeneratedObject DynamicReference { get; }

        MITEBEX_IAbstractFactory CreatorFactory { get; }

        bool IsInstanceDeleted { get; }

        bool CandidateForFlush { get; }

        void Flush();

        void NotifyDeletion();
    }
}
