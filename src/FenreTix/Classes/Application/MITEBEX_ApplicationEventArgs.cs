/*
 * Event arguments that carry one description string, which can be read or written through the
 * Description property or through the GetDescription and SetDescription methods.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Application {
	[ComVisible(true)]
	public sealed class MITEBEX_ApplicationEventArgs : EventArgs, MITEBEX_IHasDescription, MITEBEX_IHasDescription<string> {
		/// <summary>
		/// Starts empty, so the parameterless constructor gives an empty description.
		/// </summary>
		string description = string.Empty;

		public MITEBEX_ApplicationEventArgs () { }
		public MITEBEX_ApplicationEventArgs (string description) {
			Description = description;
		}

		#region MITEBEX_IHasDescription Members

		public string Description {
			get { return GetDescription (); }
			set { SetDescription (value); }
		}

		public string GetDescription () {
			return description;
		}

		public void SetDescription (string newDescription) {
			// Every write, including the one from the string constructor, goes through
			// MITEBEX_Utils.SafeCastToString before it is stored.
			description = MITEBEX_Utils.SafeCastToString (newDescription);
		}
		#endregion
	}
}
