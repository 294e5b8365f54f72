using System;

namespace Due.Net
{
    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public DownloadProgressChangedEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        /// <summary>
        /// 0 to 100; stays 0 when the server does not tell the length.
        /// </summary>
        public int ProgressPercentage { get; private set; }
    }
}
