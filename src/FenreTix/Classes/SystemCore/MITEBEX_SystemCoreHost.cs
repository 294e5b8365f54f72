using System.Runtime.InteropServices;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.SystemCore
{
    /// <summary>
    /// Static access to the system core, which is held in the shared service subsystem slot.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_SystemCoreHost
    {
        public static MITEBEX_ISystemCore SystemCore
        {
            get
            {
                // A cast is used, so this throws if the slot holds a service that is not an
                // MITEBEX_ISystemCore.
                return (MITEBEX_ISystemCore)MITEBEX_ServiceSubSystemHost.ServiceSubSystem;
            }
            set
            {
                MITEBEX_ServiceSubSystemHost.ServiceSubSystem = value;
            }
        }
    }
}
