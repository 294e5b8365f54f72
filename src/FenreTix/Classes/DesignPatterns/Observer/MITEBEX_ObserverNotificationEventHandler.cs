/*
 * Signature of observer notification handlers: the sending object plus the notification itself.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Observer
{
    [ComVisible(true)]
    public delegate void MITEBEX_ObserverNotificationEventHandler(object sender, MITEBEX_IObserverNotification notification);
}
