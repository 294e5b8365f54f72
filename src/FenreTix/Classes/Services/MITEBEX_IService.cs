using System.Collections.Generic;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Services
{
    /// <summary>
    /// A node of the service tree.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IService : MITEBEX_IServiceProvider, MITEBEX_IHasName_Get, MITEBEX_IHasCode<MITEBEX_ICode>, MITEBEX_IHasParent<MITEBEX_IService>
    {
        /// <summary>
        /// The service that created and connected this one, if any.
        /// </summary>
        MITEBEX_IService Creator { get; set; }

        void Initialize(MITEBEX_ICode code, MITEBEX_IDAL dataSource, MITEBEX_IIdentityProfile identity);

        IEnumerable<MITEBEX_IService> GetAttachedServices();
    }
}
