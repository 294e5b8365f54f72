/*
 * Lets observers subscribe to notifications; each raise hands over the sender and the notification
 * through the MITEBEX_ObserverNotificationEventHandler delegate.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Observer
{
    /// <summary>
    /// Raises observer notifications
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IObserverNotificationGenerator
    {
        event MITEBEX_ObserverNotificationEventHandler Notification;
    }
}
