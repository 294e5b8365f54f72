/*
 * Exposes a notification rules list as searchable by username. The constructor copies the source
 * list and identity through Initialize and keeps the role subsystem. FindAsDataSet uses that role
 * subsystem to build an identity for the given username, then runs FindAsDataSetBySearchString
 * with an empty search string under that identity.
 */
using System.Data;
using System.Runtime.InteropServices;
using FenreTix.Classes.Security;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Membership;

namespace FenreTix.Classes.DesignPatterns.Observer
{
	[ComVisible(true)]
	public class MITEBEX_ObserverNotificationRulesListHandler : MITEBEX_ObserverNotificationRulesList, MITEBEX_IFindAsDataSetByUsername
	{
		private MITEBEX_IRoleSubSystem _roleSubSystem;

		public MITEBEX_ObserverNotificationRulesListHandler(MITEBEX_ObserverNotificationRulesList src, MITEBEX_IIdentityProfile identity, MITEBEX_IRoleSubSystem roleSubSystem)
		{
			this.Initialize(src, identity);
			this._roleSubSystem = roleSubSystem;
		}

		#region Interface MITEBEX_IFindAsDataSetByUsername
		public DataSet FindAsDataSet(string username)
		{
			MITEBEX_IIdentityProfile identity = MITEBEX_IdentityProfileFactory.GetNewInstance(
				username, this._roleSubSystem, true);
			return this.FindAsDataSetBySearchString(string.Empty, identity);
		}
		#endregion
	}
}
