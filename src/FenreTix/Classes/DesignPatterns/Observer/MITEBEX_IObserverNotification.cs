using System.Runtime.InteropServices;
using FenreTix.Classes.Events;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DesignPatterns.Observer
{
    /// <summary>
    /// A notification: the event that happened, where it came from and who caused it
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IObserverNotification : MITEBEX_IHasObserverNotificationSourceTarget, MITEBEX_IImpersonated
    {
        MITEBEX_IEvent Event { get; set; }
    }
}
