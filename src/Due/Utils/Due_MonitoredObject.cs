/*
 * Base for serializable objects that announce property changes through the Changed event.
 * Subscribing and unsubscribing update the handler list without locks. OnChanged raises the event
 * from a snapshot of that list.
 */
using System;
using System.Collections.Generic;
using FenreTix.Classes.Utils;
using Due.Sys;
using System.Net.NetworkInformation;
using Due.Events;
using System.Threading;
using System.Runtime.InteropServices;

namespace Due.Utils
{
    [ComVisible(true)]
    public abstract class Due_MonitoredObject : Due_XmlSerializable
    {
        /// <summary>
        /// Excluded from runtime serialization so that subscribers are not serialized along with
        /// the object.
        /// </summary>
        [NonSerialized]
        private Due_PropertyChangedEvent _changed;

        public event Due_PropertyChangedEvent Changed
        {
            add
            {
                Due_PropertyChangedEvent expected;
                Due_PropertyChangedEvent current = _changed;
                do
                {
                    expected = current;
                    // Builds the new invocation list from the snapshot and installs it only if no
                    // other thread has replaced _changed in the meantime; otherwise it retries
                    // with the value CompareExchange returned.
                    Due_PropertyChangedEvent updated = (Due_PropertyChangedEvent)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange(ref _changed, updated, expected);
                }
                while (current != expected);
            }
            remove
            {
                Due_PropertyChangedEvent expected;
                Due_PropertyChangedEvent current = _changed;
                do
                {
                    expected = current;
                    Due_PropertyChangedEvent updated = (Due_PropertyChangedEvent)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange(ref _changed, updated, expected);
                }
                while (current != expected);
            }
        }

        protected virtual void OnChanged<K>(string propertyName, K propertyOldValue, K propertyNewValue)
        {
            // Copying the field to a local means a concurrent unsubscribe between the null check
            // and the call cannot make the delegate null.
            Due_PropertyChangedEvent changed = _changed;
            if ((changed != null) )
            {
                changed(this, new Due_PropertyChangedEventArgs(propertyName, propertyOldValue, propertyNewValue));
            }
        }
    }
}
