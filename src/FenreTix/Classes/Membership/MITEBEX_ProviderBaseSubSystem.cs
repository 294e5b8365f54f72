using System.Configuration.Provider;
using System.Runtime.InteropServices;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.Membership
{
    /// <summary>
    /// A service of the service tree that exposes an ASP.NET provider (membership, roles, ...).
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_ProviderBaseSubSystem<TProvider> : MITEBEX_Service where TProvider : ProviderBase
    {
        private readonly TProvider _provider;

        protected MITEBEX_ProviderBaseSubSystem(MITEBEX_IService parent, TProvider provider)
            : base(parent)
        {
            this._provider = provider;
        }

        public TProvider Provider
        {
            get { return this._provider; }
        }
    }
}
