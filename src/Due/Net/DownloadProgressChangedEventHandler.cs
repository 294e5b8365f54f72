/*
 * Handler signature for the download percentage notifications of Due_Downloader.
 */
namespace Due.Net
{
    public delegate void DownloadProgressChangedEventHandler(object sender, DownloadProgressChangedEventArgs e);
}
