using System;
using System.Runtime.InteropServices;
using log4net;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Plugins
{
    /// <summary>
    /// Abstract class to implement a plugins through <see cref="MITEBEX_IPlugin"/> contract. Each
    /// plugin should be connected to the host upon request
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_Plugin : MITEBEX_Service, MITEBEX_IPlugin
    {
        #region Static Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_Plugin));

        #endregion

        #region Fields

        private readonly MITEBEX_IPluginsHost _host;
        private readonly string _pluginProductOrderCodeString = string.Empty;
        private MITEBEX_IDALProvider _LazyDalProvider;

        #endregion

        #region Protected methods/methods

        /// <summary>
        /// Build a new <see cref="MITEBEX_Plugin"/> instance
        /// </summary>
        /// <param name="host">The <see cref="MITEBEX_IPluginsHost">Plugin's Host</see></param>
        /// <param name="pluginProductOrderCodeString"><see cref="string"/> representing the unique product code of a plugin</param>
        protected MITEBEX_Plugin(MITEBEX_IPluginsHost host, string pluginProductOrderCodeString)
            : base(host)
        {
            // base(host) has already run by this point, so a null host is passed to MITEBEX_Service
            // before this check can reject it.
            if (host == null)
            {
                throw new MITEBEX_ArgumentNullException(749,
                    "host", "Cannot generate a " + GetType() + " using a null host");
            }

            _host = host;
            // Both null and empty codes are rejected, so PluginProductOrderCodeString is never
            // null or empty once the instance exists.
            if (string.IsNullOrEmpty(pluginProductOrderCodeString))
                throw new MITEBEX_ArgumentException(
                    750,
                    "Cannot generate a MITEBEX_Plugin using an invalid pluginProductOrderCodeString");
            _pluginProductOrderCodeString = pluginProductOrderCodeString;
        }

        /// <summary>
        /// Allows the derived class to implement the plugins connection logic
        /// </summary>
        /// <param name="identity">host security profile</param>
        protected abstract void ExecuteConnect(MITEBEX_IIdentityProfile identity);

        /// <summary>
        /// connect a new subsystem to the host. The connection consist in assign the
        /// given subsystem to the <see cref="MITEBEX_IPluginsHost">host</see> and attaching this instance as its creator,
        /// initializing it'sdata source to the attached doscs db
        /// </summary>
        /// <param name="sss">service sub system to connect to the host</param>
        /// <param name="identity">host security profile</param>
        protected void ConnectSubSystemToHost(MITEBEX_IService sss, MITEBEX_IIdentityProfile identity)
        {
            try
            {
                //Checking if the given sss is null
                if (sss == null)
                {
                    throw new MITEBEX_ArgumentException(358,
                        "The given service is null");
                }

                //Checking if the given host is null
                if (Host == null)
                {
                    throw new MITEBEX_ArgumentException(359,
                        "The given host reference is null");
                }

                string sssInfo = string.Format("Name={0}; Key={1}", sss.Name, sss.Code);
                _log.Info("Initializing ServiceSubSystem: " + sssInfo);
                // The creator must be set before Initialize and Attach, so the service can reach
                // this plugin while it starts up and once it is attached.
                sss.Creator = this;
                _log.Info("Creator instance assigned to: " + sssInfo);

                //Getting the attached data source at the host
                MITEBEX_IDAL dataSource = Host.GetPluginDataSource(this);
                sss.Initialize(sss.Code, dataSource, identity); //Connecting the service sub system to the host
                // Attach runs only after Initialize succeeds, so the host never holds a sub system
                // that failed to initialize.
                Host.Attach(sss);
                _log.Info("Attached ServiceSubSystem: " + sssInfo);
            }
            catch (Exception ex)
            {
                // Every failure, including the two null checks above, comes out as this one
                // exception type with the original as its inner exception. When sss is null, the
                // message shows an empty service name.
                throw new MITEBEX_InvalidOperationException(363,
                    "Unable to connect the service '" + sss + "' to the host " + Host, ex);
            }
        }

        #endregion

        #region IPlugin Members
        /// <summary>
        /// Get the unique string used by the Product Order System to rappresent the
        /// plugin product
        /// </summary>
        public string PluginProductOrderCodeString
        {
            get { return _pluginProductOrderCodeString; }
        }
        #endregion

        #region NJL_IName Members
        /// <summary>
        /// Get the name of the plugin
        /// </summary>
        public override string Name
        {
            // Name is built from the runtime type name and the product code, so two plugins of the
            // same class with different codes log under different names.
            get { return "Plugin " + GetType().Name + " (Product Order code string = " + PluginProductOrderCodeString + ")"; }
        }
        #endregion

        #region MITEBEX_IPluginInit Members
        /// <summary>
        /// Start the plugin initialization process. The exec after the plugin has been attached to the host
        /// through the <see cref="MITEBEX_IPluginsHost">Plugin's Host</see> .
        /// 
        /// Disclaimer: to minimize the risks arised from an bad implementation of the NJL_IPluginInit.Connect method,
        /// a proper implementation of this contract follow the rules:
        /// 
        /// 1) Attach to your constructor all this parameters that are necessary to avoid when you generate an instance of the plugin
        ///    it doesn't go in an invalid state.
        /// 
        /// 2) The safy initialization must avoid permanent modification outside the plugins localitys (like database destructive modifications,
        ///    change the xml data sources or make web request to non public html pages). If you need to make that kind of operations here, please
        ///    allocate more time to think about a better workflow for your software.
        /// </summary>
        /// <param name="identity"></param>
        public void Connect(MITEBEX_IIdentityProfile identity)
        {
            try
            {
                _log.Info("Started connecting '" + Name + "' to host " + Host);
                // Any exception from the derived class is logged and then wrapped in a service
                // exception, so callers see a single exception type for a failed connect.
                ExecuteConnect(identity);
                _log.Info("Successfully connected '" + Name + "' to host " + Host);
            }
            catch (Exception ex)
            {
                _log.Error("Unable to connect '" + Name + "' to host " + Host);
                throw new MITEBEX_ServiceException(
                    1174, this, "Unable to connect '" + Name +
                                           "' to host " + Host, ex);
            }
        }
        #endregion

        #region IPluginsHost Members
        /// <summary>
        /// Get the plugins container that holds this plugin. Each plugin must have
        /// an host reference at the generation-time
        /// </summary>
        public MITEBEX_IPluginsHost Host
        {
            get { return _host; }
        }
        #endregion

        #region IPluginsHost Members

        /// <summary>
        /// Get the <see cref="MITEBEX_IDALProvider">DAL Provider</see> linked to the host that owns this instance
        /// </summary>
        /// <returns>the instance or null</returns>
        public MITEBEX_IDALProvider DALProvider
        {
            get
            {
                // The provider is looked up on first use and cached. A failed lookup is not
                // cached, so every later access searches again and throws again.
                if (_LazyDalProvider == null)
                {
                    _LazyDalProvider = FindService<MITEBEX_IDALProvider>();
                    if (_LazyDalProvider == null)
                    {
                        // This getter never returns null: a missing provider throws instead.
                        throw new MITEBEX_ServiceException(1240, this,
                            "Can't find a '" + typeof (MITEBEX_IDALProvider) +
                            "'");
                    }
                }
                return _LazyDalProvider;
            }
        }

        #endregion
    }
}
