/*
 * Writes debug log lines in the form "manager: message", using the string form of the manager and
 * of the message.
 */
using Due.Utils;
using log4net;
using Due.Events;
using FenreTix.Classes.Utils;
using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public static class Due_BaseManagerLogUtils
    {
        public static void Debug(ILog log, Due_BaseManager manager, string msg)
        {
            log.DebugFormat("{0}: {1}", manager, msg);
        }
        /// <summary>
        /// Event arguments are rendered through their own ToString.
        /// </summary>
        public static void Debug(ILog log, Due_BaseManager manager, Due_EventArgs msg)
        {
            log.DebugFormat("{0}: {1}", manager, msg);
        }
    }
}
