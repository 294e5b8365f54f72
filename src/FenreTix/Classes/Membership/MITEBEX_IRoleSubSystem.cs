/*
 * Declares a service for role management over an ASP.NET RoleProvider: creating and deleting
 * roles, reading them per user or as a DataSet, and updating a user's roles.
 */
using System.Data;
using System.Runtime.InteropServices;
using System.Web.Security;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.Membership
{
    [ComVisible(true)]
    public interface MITEBEX_IRoleSubSystem : MITEBEX_IService
    {
        RoleProvider Provider { get; }
        void DeleteRole(string roleName);
        void CreateRole(string roleName);
        string[] GetRolesForUser(string username);
        string[] GetAllRoles();
        DataSet GetAllRolesDataSet();
        bool UpdateUserRoles(string username, string[] roles);
    }
}
