/*
 * Names a prerequisite file and the URI it can be downloaded from.
 */
namespace Due.ApplicationInfo
{
    public class Due_SoftwarePrerequisites
    {
        public string FileName { get; set; }
        public string DownloadUri { get; set; }
    }
}
