/*
 * Wraps an ASP.NET RoleProvider and passes most calls straight through to it. It adds a guard
 * against deleting the administrators role, a DataSet view of all roles, and a way to replace the
 * whole set of roles held by one user.
 */
using System;
using System.Web.Security;
using System.Data;
using System.Runtime.InteropServices;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Membership
{
	[ComVisible ( true )]
	public class MITEBEX_RoleSubSystem : MITEBEX_ProviderBaseSubSystem<RoleProvider>, MITEBEX_IRoleSubSystem
	{
		public MITEBEX_RoleSubSystem ( MITEBEX_IService parent, RoleProvider provider )
			: base ( parent, provider )
		{
			;
		}

		public void DeleteRole ( string roleName )
		{
			// The role equal to RoleAdministrators cannot be deleted. Other roles are deleted with
			// throwOnPopulatedRole set to true, so the provider refuses to delete a role that
			// still has members.
			if ( MITEBEX_IdentityProfile.RoleAdministrators.Equals ( roleName ) )
				throw new MITEBEX_ArgumentException ( 778L, "Cannot delete the " + roleName + " role" );

			Provider.DeleteRole ( roleName, true );
		}

		public void CreateRole ( string roleName )
		{
			Provider.CreateRole ( roleName );
		}

		public string [] GetRolesForUser ( string username )
		{
			return Provider.GetRolesForUser ( username );
		}

		public string [] GetAllRoles ()
		{
			return Provider.GetAllRoles ();
		}


		/// <summary>
		/// Produces one table, "rolesTable", with a single "roleName" column and one row per role,
		/// in the order the provider returns them.
		/// </summary>
		public DataSet GetAllRolesDataSet ()
		{
			DataSet returnDs = new DataSet ( "rolesDS" );
			DataTable dt = new DataTable ( "rolesTable" );
			dt.Columns.Add ( "roleName", typeof ( string ) );

			string [] roles = GetAllRoles ();
			foreach ( string role in roles )
			{
				DataRow rolesRow = dt.NewRow ();
				rolesRow [ "roleName" ] = role;
				dt.Rows.Add ( rolesRow );
			}

			returnDs.Tables.Add ( dt );
			return returnDs;
		}

		/// <summary>
		/// First removes the user from every existing role they hold, one provider call per role.
		/// Then it adds the user to each requested role that exists; unknown names are skipped
		/// without error. The result is always true, and if a provider call throws partway, the
		/// changes made up to that point remain.
		/// </summary>
		public bool UpdateUserRoles ( string username, string [] roles )
		{
			string [] usernames = new string [] { username };
			string [] allRoles = Provider.GetAllRoles ();
			foreach ( string existingRole in allRoles )
			{
				if ( Provider.IsUserInRole ( username, existingRole ) )
					Provider.RemoveUsersFromRoles ( usernames, new string [] { existingRole } );
			}
			foreach ( string role in roles )
			{
				if ( Provider.RoleExists ( role ) )
					Provider.AddUsersToRoles ( usernames, new string [] { role } );
			}
			return true;
		}

	}
}
