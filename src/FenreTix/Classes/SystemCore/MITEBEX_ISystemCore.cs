/*
 * Declares the COM-visible contracts a system core and its parts must meet. MITEBEX_ISystemCore
 * bundles plugin hosting, service roles, XML and data-source serialization, loading, saving,
 * code-based initialization and attaching or detaching services and codes, then adds product
 * details and timing. MITEBEX_ISystemCoreModule is a separately initialized unit that hands out
 * data sources for sub-services. MITEBEX_IWebSystemCore extends the core with sitemaps, session
 * tracking, HTTP modules and SEO settings, and the delegate types handlers for system-core events.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using System.Xml.Serialization;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Plugins;
using FenreTix.Classes.Scripting;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Trace;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.SystemCore {
    /// <summary>
    /// Implementers take on every inherited contract at once, both the .NET ISerializable and
    /// IXmlSerializable and the MITEBEX XML interfaces, so adding a base interface with members
    /// here requires changes in every implementing class.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_ISystemCore : 
        MITEBEX_IPluginsHost, MITEBEX_IService, 
        MITEBEX_IEnable, MITEBEX_IResettable, MITEBEX_IValid,  MITEBEX_IHasName_Get, 
        MITEBEX_IXmlSerializableDeserializable, MITEBEX_IXmlSerializable, MITEBEX_IXmlDeserializable, MITEBEX_IHasXmlNodeTagName, MITEBEX_IHasSerializationProcessor, ISerializable, IXmlSerializable,
        MITEBEX_ISafeExecutionMode, MITEBEX_IDebuggable, MITEBEX_IDesignMode, 
        MITEBEX_IDataSourceDeserializable, MITEBEX_IDataSourceSerializable, 
        MITEBEX_IServiceProvider, 
        MITEBEX_IHasSerializatioDeserializationDataSource, MITEBEX_ISave,
        MITEBEX_Initialize<MITEBEX_ICode>, MITEBEX_IHasCode<MITEBEX_ICode>, 
        MITEBEX_IAttach<MITEBEX_IService>, MITEBEX_IDetach<MITEBEX_IService>, MITEBEX_IDetach<MITEBEX_ICode>,
        MITEBEX_IImpersonated, MITEBEX_IHasParent<MITEBEX_IService>, MITEBEX_ILoad<MITEBEX_ICode>, MITEBEX_ILoad, MITEBEX_ISubscribeXmlScriptingCapabilities, MITEBEX_IHasDescription
        {
        

        #region Product dependent details
        //VERSION
        string ProductCredits { get; }
        string ProductName { get; }
        Version ProductVersion { get; }
        string ProductTrademark { get; }
        string ProductCopyright { get; }
        string ProductDevelopers { get; }
        //Tempo
        DateTime StartDateTime { get; }
        TimeSpan Uptime { get; }
        #endregion
        
    }
    [ComVisible(true)]
    public interface MITEBEX_ISystemCoreModule :  MITEBEX_IIntializeByKey, MITEBEX_Initialize<string>, MITEBEX_ISave, MITEBEX_IHasCodeString, MITEBEX_IResettable {
        /// <summary>
        /// Returns an MITEBEX_IDAL chosen by both the given service and the plugin product order
        /// code string.
        /// </summary>
        MITEBEX_IDAL GetSubServicesDataSource(MITEBEX_IService service, string pluginProductOrderCodeString);
    }
    /// <summary>
    /// This interface must be implemented by all the WebPlugins and WebSystemCores.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IWebSystemCore : MITEBEX_ISystemCore {
        #region Website sitemaps
        XmlSiteMapProvider NavigationSiteMapProvider { get; }
        XmlSiteMapProvider AdministrationSiteMapProvider { get; }
        #endregion

        #region Session
        //global session
        Int64 AliveSessionsCounter { get; }
        /// <summary>
        /// Int64 counters; the interface leaves it to implementers how SessionStart and SessionEnd
        /// update them.
        /// </summary>
        Int64 TotalSessionsCounter { get; }
        /// <summary>
        /// This is the entry point of SESSION-START events of any WebSystemCore instance and/or WebPlugin instance
        /// </summary>
        void SessionStart(Object sender, EventArgs e, HttpSessionState sessionState);
        /// <summary>
        /// This is the entry point of SESSION-END events of any WebSystemCore instance and/or WebPlugin instance
        /// </summary>
        void SessionEnd(Object sender, EventArgs e, String sessionID);
        #endregion
        /// <summary>
        /// A SortedList keeps modules ordered by their string key, and its keys must be unique
        /// because SortedList.Add throws on a duplicate.
        /// </summary>
        System.Collections.Generic.SortedList<string, IHttpModule> HttpModules {  get; }

        #region Website Main "Logo"
        String WebSiteMainLogoFileName { get; }
        #endregion

        #region Website SEO properties
        /// <summary>
        /// Unlike most members here, both SEO values are settable.
        /// </summary>
        String SearchEngineGuiUrl {
            get;
            set;
        }
        string Keywords {
            get;
            set;
        }
        #endregion
    }
    #region delegates
    [ComVisible(true)]
    public delegate void MITEBEX_SystemCoreEventHandler(object sender, MITEBEX_SystemCoreEventArgs e);
    #endregion

}
