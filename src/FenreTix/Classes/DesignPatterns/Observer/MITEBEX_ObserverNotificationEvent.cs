using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Observer {

	/// <summary>
	/// Generic event for notifications. Carries the notification and the rule
	/// that has thrown the notification.
	/// </summary>
	[ComVisible(true)]
	public sealed class MITEBEX_ObserverNotificationEvent : EventArgs {

		/// <summary>
		/// Both fields are readonly and set only in the constructor, so the event data cannot
		/// change after the event is raised; either field may be null because the constructor does
		/// not check them.
		/// </summary>
		private readonly MITEBEX_IObserverNotification _notification;
		private readonly MITEBEX_ObserverNotificationRule _rule;

		/// <summary>
		/// Notification rule.
		/// </summary>
		public MITEBEX_ObserverNotificationRule Rule {
			get { return _rule; }
		}

		/// <summary>
		/// Notification data.
		/// </summary>
		public MITEBEX_IObserverNotification Notification {
			get { return _notification; }
		}

		/// <summary>
		/// Initialize a new instance of <see cref="MITEBEX_ObserverNotificationEvent"/>.
		/// </summary>
		/// <param name="n">notification data</param>
		/// <param name="r">notification rule</param>
		public MITEBEX_ObserverNotificationEvent(MITEBEX_IObserverNotification n, MITEBEX_ObserverNotificationRule r) {
			_notification = n;
			_rule = r;
		}
	}
}
