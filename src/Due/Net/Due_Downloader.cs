/*
 * Streams a URI's response into a newly created or overwritten local file in 80 KB chunks,
 * counting bytes to derive a percentage. The progress event is raised synchronously on the calling
 * thread, only when the percentage differs from the previous chunk's.
 */
using System.IO;
using System.Net;
using log4net;

namespace Due.Net
{
    /// <summary>
    /// Downloads a file (http, https or ftp) raising <see cref="DownloadProgressChanged"/> at each new percentage.
    /// </summary>
    public class Due_Downloader
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_Downloader));

        private const int BUFFER_SIZE = 81920;

        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        public void Download(string uri, string destinationFilePath)
        {
            _log.InfoFormat("Downloading '{0}' to '{1}'...", uri, destinationFilePath);

            WebRequest request = WebRequest.Create(uri);
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(destinationFilePath))
            {
                // ContentLength is -1 when the server sends no length, which keeps every
                // percentage at 0.
                long total = response.ContentLength;
                long received = 0;
                // Starting at -1 makes the first chunk always raise the event, even at 0%.
                int lastPercentage = -1;
                byte[] buffer = new byte[BUFFER_SIZE];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    received += read;
                    // Multiplying before dividing, in long arithmetic, avoids truncating to zero:
                    // 40,960 of 163,840 bytes gives 4,096,000 / 163,840 = 25.
                    int percentage = total > 0 ? (int)(received * 100 / total) : 0;
                    if (percentage != lastPercentage && DownloadProgressChanged != null)
                    {
                        DownloadProgressChanged(this, new DownloadProgressChangedEventArgs(percentage));
                    }
                    // This is updated even with no subscriber, so a handler added mid-download
                    // first hears of the next change.
                    lastPercentage = percentage;
                }
            }

            _log.InfoFormat("Downloaded '{0}'", uri);
        }
    }
}
