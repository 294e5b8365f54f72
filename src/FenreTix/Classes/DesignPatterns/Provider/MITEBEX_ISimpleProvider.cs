/*
 * Declares a generic lookup over a provider's items of type T, by code or by predicate, in the
 * Exists, Find, FindAll and TrueForAll shapes of List, each run for an identity profile.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// Gets, checks and searches the items of a provider
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_ISimpleProvider<T>
    {
        T GetItem(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        bool Exists(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        bool Exists(Predicate<T> match, MITEBEX_IIdentityProfile identity);

        T Find(Predicate<T> match, MITEBEX_IIdentityProfile identity);

        T[] FindAll(Predicate<T> match, MITEBEX_IIdentityProfile identity);

        /// <summary>
        /// This overload takes no predicate, so nothing filters the items.
        /// </summary>
        T[] FindAll(MITEBEX_IIdentityProfile identity);

        bool TrueForAll(Predicate<T> match, MITEBEX_IIdentityProfile identity);
    }
}
