using System.Runtime.InteropServices;
using Due.Sys;
using log4net;

namespace Due.Windows
{ 
    [ComVisible(true)] 
    public class Due_WindowsFinder : Due_BaseManager
    {
        private static ILog _log = LogManager.GetLogger(typeof (Due_WindowsFinder));

        [DllImport("User32.dll")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(int hWnd);

        /// <summary>
        /// Mette in primo piano la finestra abbinata alla windows handle indicata
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns>
        /// Restituisce true </code>if and only if</code> è ha stato possibile identificare la finestra attraverso
        /// il windows handle indicato
        /// </returns>
        public bool BringAppToFront(int hWnd)
        {
            // The IsDebugEnabled guard skips building the message when debug logging is off.
            if (_log.IsDebugEnabled)
                _log.DebugFormat("BringAppToFront: hWnd={0}", hWnd);

            // Returns the Win32 SetForegroundWindow result unchanged.
            return Due_WindowsFinder.SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// Restituisce il windows handle della finestra, di tale rappresentazione del processo del sistema operativo,
        /// identificata dal nome della classe <paramref name="lpClassName"/> e di finestra <paramref name="lpWindowName"/>
        /// </summary>
        /// <param name="lpClassName"></param>
        /// <param name="lpWindowName"></param>
        /// <returns>WindowsHandle (>0) se e solo se una finestra (del processo del sistema operativo) è stata trovata</returns>
        public int FindWindowHandleByNames(string lpClassName, string lpWindowName)
        {
            if (_log.IsDebugEnabled)
                _log.DebugFormat("FindWindowByNames: Searching window by names -> lpClassName='{0}'; lpWindowName='{1}';", lpClassName, lpWindowName);

            // For FindWindow, a null class or window name matches any, and 0 means no window was
            // found.
            var hwnd = Due_WindowsFinder.FindWindow(lpClassName, lpWindowName);

            // Only a positive handle counts as found. Other values are logged as a warning and
            // returned unchanged, so callers should test for greater than 0.
            if (hwnd > 0)
            {
                if (_log.IsDebugEnabled)
                    _log.DebugFormat("FindWindowByNames: Found window by names -> lpClassName='{0}'; lpWindowName='{1}'; hwnd={2}", lpClassName, lpWindowName, hwnd);
            }
            else
            {
                if (_log.IsWarnEnabled)
                    _log.WarnFormat("FindWindowByNames: Cannot find window by names -> lpClassName='{0}'; lpWindowName='{1}'; hwnd={2}", lpClassName, lpWindowName, hwnd);
            }

            return hwnd;
        }
    }
}
