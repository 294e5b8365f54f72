/*
 * Carries only the key and identity of a load about to run, for DataLoading handlers; it adds
 * nothing to its base because no data exists yet.
 */
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public sealed class MITEBEX_DataSourceLoadingEventArgs : MITEBEX_ImpersonatedCodeEventArgs
    {
        public MITEBEX_DataSourceLoadingEventArgs(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
            : base(key, identity)
        {
        }
    }
}
