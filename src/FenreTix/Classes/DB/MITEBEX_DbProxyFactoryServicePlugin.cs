using System.Runtime.InteropServices;
using log4net;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Plugins;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DB
{
    /// <summary>
    /// A database proxy service plugin implementation
    /// </summary>
    [ComVisible(true)]
    public sealed class MITEBEX_DbProxyFactoryServicePlugin : MITEBEX_Plugin
    {
        #region Static Fields
        /// <summary>
        /// This logger is separate from the base class logger, so messages from this file are
        /// logged under this type's name.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_DbProxyFactoryServicePlugin));
        #endregion

        #region Constructors

        ///<summary>
        /// Build a new <see cref="MITEBEX_DbProxyFactoryServicePlugin"/> instance
        ///</summary>
        ///<param name="host">the plugins host-</param>
        /// <param name="pluginProductOrderCodeString">the plugin's product order code string</param>
        public MITEBEX_DbProxyFactoryServicePlugin(MITEBEX_IPluginsHost host, string pluginProductOrderCodeString)
            : base(host, pluginProductOrderCodeString)
        {
        }

        #endregion

        #region Public Members
        /// <summary>
        /// Start the plugin initialization process. The exec after the plugin has been attached to the host
        /// througt the <see cref="MITEBEX_IPluginsHost">Plugin's Host</see> .
        /// 
        /// Disclaimer: to minimize the risks arised from an bad implementation of the NJL_IPluginInit.Connect method,
        /// a proper implementation of this contract follow the rules:
        /// 
        /// 1) Attach to your constructor all this parameters that are neccessary to avoid when you generate an instance of the plugin
        ///    it doesn't go in an invalid state.
        /// 
        /// 2) The safy initialization must avoid permanent modification outside the plugins localitys (like database destructive modifications,
        ///    change the xml data sources or make web request to non public html pages). If you need to make that kind of operations here, please
        ///    allocate more time to think about a better workflow for your software.
        /// </summary>
        /// <param name="identity"><see cref="MITEBEX_IdentityProfile"/> used during the initialization process</param>
        protected override void ExecuteConnect(MITEBEX_IIdentityProfile identity)
        {
            _log.Info("Generating the DB proxy service...");
            // A new service is built on every connect, so connecting twice creates and attaches
            // two proxy services.
            MITEBEX_DbProxyFactoryService service = new MITEBEX_DbProxyFactoryService(Host);
            // The code is the service's type name, which gives one fixed key for this service. It
            // must be set before ConnectSubSystemToHost, because that method logs the code and
            // passes it to Initialize.
            service.Code = new MITEBEX_StringCode(service.GetType().Name);
            ConnectSubSystemToHost(service, identity);
            _log.Info("DB proxy service attached to the plugins host");
        }
        #endregion
    }
}
