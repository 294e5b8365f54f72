using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;

namespace FenreTix.Classes.DesignPatterns.Observer
{
    /// <summary>
    /// Something that sends or receives observer notifications, known by its code
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IObserverNotificationTarget
    {
        MITEBEX_ICode Code { get; }
    }
}
