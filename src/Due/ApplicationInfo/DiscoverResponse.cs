namespace Due.ApplicationInfo
{
    /// <summary>
    /// The outcome of <see cref="Due.BootStrapper.Due_UpgradeHandler.Discover"/>.
    /// </summary>
    public class DiscoverResponse
    {
        public Due_SoftwareDownloadableVersionInfo due_SoftwareDownloadableVersionInfo { get; set; }

        public bool IsAvailableUpgrade { get; set; }
    }
}
