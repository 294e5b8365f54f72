/*
 * Carries one observer notification: an event, the target it came from, and the identity under
 * which it was raised. The event and source target can be reassigned after construction, while the
 * identity is fixed once the constructor runs. ToString joins the three into one readable line.
 */
using System;
using FenreTix.Classes.Security;
using FenreTix.Classes.Events;

namespace FenreTix.Classes.DesignPatterns.Observer
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_ObserverNotification : MITEBEX_IObserverNotification, MITEBEX_IHasObserverNotificationSourceTarget, MITEBEX_IImpersonated
    {
        #region Private fields

        private MITEBEX_IEvent _event;
        private MITEBEX_IObserverNotificationTarget _sourceTarget;
        /// <summary>
        /// Readonly, so the identity recorded at construction is the one every later Identity read
        /// returns.
        /// </summary>
        private readonly MITEBEX_IIdentityProfile _identity;

        #endregion

        public MITEBEX_IObserverNotificationTarget SourceTarget
        {
            get
            {
                return this._sourceTarget;
            }
            set
            {
                this._sourceTarget = value;
            }
        }

        public MITEBEX_IEvent Event
        {
            get
            {
                return this._event;
            }
            set
            {
                this._event = value;
            }
        }

        public MITEBEX_ObserverNotification(MITEBEX_IEvent evt, MITEBEX_IObserverNotificationTarget sourceTarget, MITEBEX_IIdentityProfile identity)
        {
            this._event = evt;
            this._sourceTarget = sourceTarget;
            this._identity = identity;
        }

        #region MITEBEX_IImpersonated Members

        public MITEBEX_IIdentityProfile Identity
        {
            get { return this._identity; }
        }

        #endregion

        /// <summary>
        /// String.Format writes a null Event, Identity or SourceTarget as an empty string, so the
        /// text is still built when a part is missing.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Notification for event '{0}' executed by '{1}' on '{2}'", Event, Identity, SourceTarget);
        }
    }
}
