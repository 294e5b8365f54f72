/*
 * Declares a service of the service tree that lists all users of a membership subsystem.
 */
using System.Runtime.InteropServices;
using System.Web.Security;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.Membership
{
    [ComVisible(true)]
    public interface MITEBEX_IMembershipSubSystem : MITEBEX_IService
    {
        MembershipUserCollection GetAllUsers();
    }
}
