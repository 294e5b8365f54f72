using System.Runtime.InteropServices;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.SharedRepository
{
    /// <summary>
    /// The repository service shared by the plugins of a host; the
    /// <see cref="MITEBEX_SharedRepositoryServicePlugin"/> attaches it under its type name.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_SharedRepositoryService : MITEBEX_Service
    {
        public MITEBEX_SharedRepositoryService(MITEBEX_IService parent)
            : base(parent)
        {
        }

        public override string Name
        {
            get { return "Shared repository service"; }
        }
    }
}
