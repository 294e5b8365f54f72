using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;

namespace FenreTix.Classes.DesignPatterns.Observer
{
    /// <summary>
    /// A notification target named by its code, as the rules read it from XML
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ObserverNotificationTarget : MITEBEX_IObserverNotificationTarget
    {
        public MITEBEX_ObserverNotificationTarget(MITEBEX_ICode code)
        {
            Code = code;
        }

        public MITEBEX_ICode Code { get; private set; }

        public override string ToString()
        {
            return Code == null ? string.Empty : Code.Value;
        }
    }
}
