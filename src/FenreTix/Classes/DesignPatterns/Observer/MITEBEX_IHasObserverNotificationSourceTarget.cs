/*
 * Exposes, with a setter, the target that an observer notification is attributed to as its source.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Observer
{
    [ComVisible(true)]
    public interface MITEBEX_IHasObserverNotificationSourceTarget
    {
        MITEBEX_IObserverNotificationTarget SourceTarget { get; set; }
    }
}
