using System.Runtime.InteropServices;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.Plugins
{
    /// <summary>
    /// A service that holds plugins: it gives each plugin its data source and takes the services
    /// the plugins attach.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IPluginsHost : MITEBEX_IService
    {
        /// <summary>
        /// Returns the data source the given plugin initializes its services with
        /// </summary>
        MITEBEX_IDAL GetPluginDataSource(MITEBEX_IPlugin plugin);

        /// <summary>
        /// Attaches a service to the host
        /// </summary>
        void Attach(MITEBEX_IService s);
    }
}
