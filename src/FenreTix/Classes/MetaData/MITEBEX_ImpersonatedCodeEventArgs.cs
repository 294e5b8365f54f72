/*
 * Event data that pairs one code with the identity profile it was acted on for; both are set once
 * in the constructor and are read-only afterwards.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// An event about one code, on behalf of an identity.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ImpersonatedCodeEventArgs : EventArgs, MITEBEX_IImpersonated
    {
        /// <summary>
        /// Neither argument is checked, so either property can be null.
        /// </summary>
        public MITEBEX_ImpersonatedCodeEventArgs(MITEBEX_ICode code, MITEBEX_IIdentityProfile identity)
        {
            Code = code;
            Identity = identity;
        }

        public MITEBEX_ICode Code { get; private set; }

        public MITEBEX_IIdentityProfile Identity { get; private set; }
    }
}
