using System.Runtime.InteropServices;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.Plugins
{
    /// <summary>
    /// A service that a <see cref="MITEBEX_IPluginsHost"/> creates by type name and then connects.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IPlugin : MITEBEX_IService
    {
        /// <summary>
        /// The unique string used by the Product Order System to represent the plugin product
        /// </summary>
        string PluginProductOrderCodeString { get; }

        /// <summary>
        /// The host that holds this plugin
        /// </summary>
        MITEBEX_IPluginsHost Host { get; }

        /// <summary>
        /// The DAL provider linked to the host
        /// </summary>
        MITEBEX_IDALProvider DALProvider { get; }

        /// <summary>
        /// Connects the plugin to its host, using the given host security profile
        /// </summary>
        void Connect(MITEBEX_IIdentityProfile identity);
    }
}
