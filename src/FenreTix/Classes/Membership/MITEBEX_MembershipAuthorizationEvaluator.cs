/*
 * Produces a DataSet showing how one authorization mapping applies to the membership users whose
 * names contain an optional search text. The constructor validates and stores the membership and
 * role subsystems, the mapping and the mapping key. FindAuthorizedMappingDataSetBySearchString
 * builds one identity profile per matching user, using the role provider. It then hands that list
 * and the mapping key to the mapping's EvaluateAuthorizationsAsDataSet.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web.Security;
using Microsoft.VisualBasic;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Membership;
using FenreTix.Classes.Membership.Configuration;
using FenreTix.Classes.Security;
using System.Runtime.InteropServices;
using FenreTix.Classes.GenericInterfaces;

namespace FenreTix.Classes.Membership
{
	#region MITEBEX_MembershipAuthorizationEvaluator
	/// <summary>
	/// Authentication evaluator for a given mapping
	/// </summary>
	[ComVisible(true)]
	public class MITEBEX_MembershipAuthorizationEvaluator
	{
		#region Private Variables
		private readonly MITEBEX_IMembershipSubSystem _membershipSubSystem;
		private readonly MITEBEX_IRoleSubSystem _roleSubSystem;
		private readonly MITEBEX_IAuthorizationMapping _authorizationMapping;
		#endregion

		#region Public Properties
		public MITEBEX_IMembershipSubSystem MembershipSubSystem
		{
			get { return this._membershipSubSystem; }
		}

		public MITEBEX_IRoleSubSystem RoleSubSystem
		{
			get { return this._roleSubSystem; }
		}

		public MITEBEX_IAuthorizationMapping AuthorizationMappings
		{
			get { return this._authorizationMapping; }
		}

		private readonly string _mappingKey = string.Empty;
		public string MappingKey
		{
			get { return this._mappingKey; }
		}

		private readonly string _searchString = string.Empty;
		public string SearchString
		{
			get { return this._searchString; }
		}
		#endregion

		#region Construction
		/// <summary>
		/// m, r and a must be non-null, and mk must have readable content; otherwise the
		/// constructor throws with codes 770 to 773. searchString is stored unchecked, and a value
		/// without readable content later disables the name filter.
		/// </summary>
		public MITEBEX_MembershipAuthorizationEvaluator(MITEBEX_IMembershipSubSystem m,
			MITEBEX_IRoleSubSystem r, MITEBEX_IAuthorizationMapping a, string mk, string searchString)
		{
			#region Sentry
			if (m == null)
			{
				throw new MITEBEX_ArgumentNullException(770, "m",
					"Cannot generate a new MITEBEX_MembershipAuthorizationEvaluator without a valid MITEBEX_MembershipSubSystem");
			}

			if (r == null)
			{
				throw new MITEBEX_ArgumentNullException(771, "r",
					"Cannot generate a new MITEBEX_MembershipAuthorizationEvaluator without a valid MITEBEX_RoleSubSystem");
			}

			if (a == null)
			{
				throw new MITEBEX_ArgumentNullException(772, "a",
					"Cannot generate a new MITEBEX_MembershipAuthorizationEvaluator without a valid MITEBEX_AuthorizationMapping");
			}

			if (!MITEBEX_Utils.HasReadableContent(mk))
			{
				throw new MITEBEX_ArgumentException(773,
					"Cannot generate a new MITEBEX_MembershipAuthorizationEvaluator without a valid mapping key", "mk");
			}
			#endregion

			this._membershipSubSystem = m;
			this._roleSubSystem = r;
			this._authorizationMapping = a;
			this._mappingKey = mk;
			this._searchString = searchString;
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// Find and return all the objects members logins that can be authorized for the current mapping.
		/// </summary>
		public DataSet FindAuthorizedMappingDataSetBySearchString()
		{
			// Every user is loaded and then filtered in memory, so the cost of each call grows
			// with the size of the membership store.
			MembershipUserCollection users = this._membershipSubSystem.GetAllUsers();
			List<MITEBEX_IIdentityProfile> identityProfiles = new List<MITEBEX_IIdentityProfile>();
			foreach (MembershipUser user in users)
			{
				// The match is a case-insensitive substring test. For example, the search "ann"
				// matches "user_ann1" and "ANN_test", but not "an_x".
				if (!MITEBEX_Utils.HasReadableContent(this._searchString) || user.UserName.IndexOf(this._searchString,
					System.StringComparison.InvariantCultureIgnoreCase) >= 0) 
				{
					MITEBEX_IdentityProfile identity = new MITEBEX_IdentityProfile(
						user.UserName, this._roleSubSystem.Provider);
					identityProfiles.Add(identity);
				}
			}
			// Profiles keep the order returned by GetAllUsers. When no user matches, an empty list
			// is passed, and the result then depends on the mapping alone.
			return this._authorizationMapping.EvaluateAuthorizationsAsDataSet(this._mappingKey, identityProfiles);
		}
		#endregion
	}
	#endregion
}
