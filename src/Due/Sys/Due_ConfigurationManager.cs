using System.Runtime.InteropServices;

namespace Due.Sys
{
    /// <summary>
    /// Manager of the configuration settings of a web application (its appSettings).
    /// </summary>
    [ComVisible(true)]
    public class Due_ConfigurationManager : Due_BaseManager
    {
    }
}
