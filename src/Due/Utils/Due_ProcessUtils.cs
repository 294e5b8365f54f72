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
            if (!Due_StringUtils.HasContent(processName)) return false;
            if (processName.EndsWith(".exe", System.StringComparison.OrdinalIgnoreCase))
                processName = processName.Substring(0, processName.Length - 4);
            Process[] processes = Process.GetProcessesByName(processName);
            foreach (Process p in processes) p.Dispose();
            return processes.Length > 0;
        }
    }
}
