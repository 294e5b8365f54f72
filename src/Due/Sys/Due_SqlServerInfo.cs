using System.Runtime.InteropServices;

namespace Due.Sys
{
    [ComVisible(true)]
    public class Due_SqlServerInfo
    {
        public bool IsInstalled { get; set; }
        public string Version { get; set; }
        public string Edition { get; set; }
    }
}
