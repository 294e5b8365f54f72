using System.Runtime.InteropServices;
using System.Web.Security;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.Membership
{
    /// <summary>
    /// Membership service over the given ASP.NET membership provider.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_MembershipSubSystem : MITEBEX_ProviderBaseSubSystem<MembershipProvider>, MITEBEX_IMembershipSubSystem
    {
        public MITEBEX_MembershipSubSystem(MITEBEX_IService parent, MembershipProvider provider)
            : base(parent, provider)
        {
        }

        /// <summary>
        /// All the users of the provider, in one page.
        /// </summary>
        public MembershipUserCollection GetAllUsers()
        {
            int totalRecords;
            return Provider.GetAllUsers(0, int.MaxValue, out totalRecords);
        }
    }
}
