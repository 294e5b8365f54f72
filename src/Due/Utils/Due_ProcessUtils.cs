using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Due.Utils
{
    [ComVisible(true)]
    public static class Due_ProcessUtils
    {
        /// <summary>
        /// True when a process of that name (with or without ".exe") is running.
        /// </summary>
        public static bool IsRunning(string processName)
        {
            return IsRunning(processName, -1);
        }

        /// <summary>
        /// True when a process of that name (with or without ".exe") other than excludedProcessId is running.
        /// </summary>
        public static bool IsRunning(string processName, int excludedProcessId)
        {
            if (!Due_StringUtils.HasContent(processName)) return false;
            if (processName.EndsWith(".exe", System.StringComparison.OrdinalIgnoreCase))
                processName = processName.Substring(0, processName.Length - 4);
            bool running = false;
            foreach (Process p in Process.GetProcessesByName(processName))
            {
                running |= p.Id != excludedProcessId;
                p.Dispose();
            }
            return running;
        }
    }
}
