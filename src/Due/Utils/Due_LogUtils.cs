using System.IO;
using System.Runtime.InteropServices;
using log4net;
using log4net.Appender;

namespace Due.Utils
{
    [ComVisible(true)]
    public static class Due_LogUtils
    {
        /// <summary>
        /// Content of the log4net log files of the application; empty when it logs to no file.
        /// </summary>
        public static string GetLogContent()
        {
            string res = string.Empty;
            foreach (IAppender appender in LogManager.GetRepository().GetAppenders())
            {
                FileAppender fileAppender = appender as FileAppender;
                if (fileAppender == null || !File.Exists(fileAppender.File)) continue;
                // The appender keeps the file open for writing.
                using (FileStream fs = new FileStream(fileAppender.File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(fs))
                    res += reader.ReadToEnd();
            }
            return res;
        }
    }
}
