/*
 * Builds the application core service, which holds product information read from XML, resolves
 * four product contacts on demand and loads plugins. FromXmlNode fills the product strings,
 * version, the four contact codes and the plugin descriptor list, and SerializeIntoXmlNode writes
 * the same elements back under the same tag constants. Initialize runs the base service
 * initialization and then LoadPlugins, which builds each plugin by reflection and connects it. So
 * FromXmlNode must run before Initialize, or the plugin list is still empty. The contact
 * properties and the scripting subsystem are looked up through the service tree on first use and
 * cached until Reset clears them.
 */
using System;
using System.Xml;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Services;
using FenreTix.Classes.Plugins;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Security;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Availability;
using FenreTix.Classes.Business;
using FenreTix.Classes.DesignPatterns.Provider;
using FenreTix.Classes.Scripting;

namespace FenreTix.Classes.SystemCore
{
    /// <summary>
    /// Base class of the application core: product information, product contacts, plugins loading and xml serialization.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public abstract class MITEBEX_SystemCoreBase : MITEBEX_Service, MITEBEX_ISystemCore
    {
        #region Constants
        /// <summary>
        /// Element names shared by SerializeIntoXmlNode and FromXmlNode; renaming one makes
        /// FromXmlNode stop finding values written under the old name.
        /// </summary>
        private const string _descriptionTagName = "description";
        private const string _productCopyrightTagName = "productCopyright";
        private const string _productCreditsTagName = "productCredits";
        private const string _productDevelopersTagName = "productDevelopers";
        private const string _productNameTagName = "productName";
        private const string _productTrademarkTagName = "productTrademark";
        private const string _productVersionTagName = "productVersion";
        private const string _startDateTimeTagName = "startDateTime";
        private const string _uptimeTagName = "upTime";
        private const string _productCustomerTagName = "productCustomerCode";
        private const string _productTechSupportTagName = "productTechSupportCode";
        private const string _productDeveloperTagName = "productDeveloperCode";
        private const string _productResellerTagName = "productResellerCode";
        private const string _pluginsDiscoveryKeysTagName = "plugins";
        #endregion

        #region Fields
        private readonly System.Reflection.Assembly _applicationAssembly;
        /// <summary>
        /// Every contact code starts as a copy of this one value, and FromXmlNode falls back to
        /// clones of it. So until the XML says otherwise, all four contact roles resolve the same
        /// code.
        /// </summary>
        private static readonly MITEBEX_StringCode _defaultDeveloperCode = new MITEBEX_StringCode("ctc_0000000000000000001");
        /// <summary>
        /// Contact handler caches: null until the matching property succeeds once, and set back to
        /// null by Reset. The handler is cached, not the contact, so each read goes through
        /// DynamicReference again.
        /// </summary>
        private MITEBEX_IItemHandler _lazyProductCustomerHandler;
        private MITEBEX_IItemHandler _lazyProductTechSupportHandler;
        private MITEBEX_IItemHandler _lazyProductDeveloperHandler;
        private MITEBEX_IItemHandler _lazyProductResellerHandler;
        /// <summary>
        /// Cached only once FindService returns non-null; while it is null, every
        /// GetScriptingSubSystem call searches again.
        /// </summary>
        private MITEBEX_ScriptingSubSystem _lazyScriptingSubSystem;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the core with the application assembly
        /// </summary>
        /// <param name="aa">Application assembly</param>
        public MITEBEX_SystemCoreBase(System.Reflection.Assembly aa) : base(null)
        {
            // The check comes before the assignment, so a null assembly never leaves a half-built
            // core behind.
            if (aa == null)
            {
                throw new MITEBEX_ArgumentNullException((long)ErrorCodes.SystemCoreInvalidApplicationAssembly,
                    "aa", "Can't initialize the application core, cause the application assembly reference is null !");
            }
            _applicationAssembly = aa;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Resolves the developer contact lazily. The first call finds the contacts service, asks
        /// it for the item under _productDeveloperCode and caches the returned handler. Later calls
        /// skip the lookup entirely, so a code changed by FromXmlNode takes effect only after
        /// Reset.
        /// </summary>
        public MITEBEX_IContact ProductDeveloper
        {
            get
            {
                if (_lazyProductDeveloperHandler != null)
                {
                    return _lazyProductDeveloperHandler.DynamicReference as MITEBEX_IContact;
                }
                // FindService is searched with the fixed key in _contactsServiceKey; a service
                // that exists but is not an MITEBEX_IProvider counts as not found.
                MITEBEX_IProvider contactsService = FindService(_contactsServiceKey) as MITEBEX_IProvider;
                if (contactsService == null)
                {
                    throw new MITEBEX_InvalidOperationException((long)ErrorCodes.SystemCoreProductDeveloperContactsServiceNotFound,
                        "Cannot retrieve the Product Developer of the System Core, since no Contacts Service was found");
                }
                // The handler is stored before the null check. A null result leaves the field
                // null, so the next read tries the whole lookup again instead of failing from the
                // cache.
                _lazyProductDeveloperHandler = contactsService.GetItem(_productDeveloperCode, MITEBEX_CacheBehaviour.CacheItem,
                    new MITEBEX_ItemHandlerEvaluator(), Identity);
                if (_lazyProductDeveloperHandler == null)
                {
                    throw new MITEBEX_InvalidOperationException((long)ErrorCodes.SystemCoreProductDeveloperNotFound,
                        "Cannot retrieve the Product Developer of the System Core. The cause is unknow");

                }
                // The cast yields null, not an exception, when the referenced item is not an
                // MITEBEX_IContact.
                return _lazyProductDeveloperHandler.DynamicReference as MITEBEX_IContact;
            }
        }

        /// <summary>
        /// Same lookup-and-cache sequence as ProductDeveloper, but keyed by _productTechSupportCode
        /// and caching into _lazyProductTechSupportHandler, with its own error codes.
        /// </summary>
        public MITEBEX_IContact ProductTechSupport
        {
            get
            {
                if (_lazyProductTechSupportHandler != null)
                {
                    return _lazyProductTechSupportHandler.DynamicReference as MITEBEX_IContact;
                }
                MITEBEX_IProvider contactsService = FindService(_contactsServiceKey) as MITEBEX_IProvider;
                if (contactsService == null)
                {
                    throw new MITEBEX_InvalidOperationException((long)ErrorCodes.SystemCoreProductTechSupportContactsServiceNotFound,
                        "Cannot retrieve the Product Tech Support of the System Core, since no Contacts Service was found");
                }
                _lazyProductTechSupportHandler = contactsService.GetItem(_productTechSupportCode, MITEBEX_CacheBehaviour.CacheItem,
                    new MITEBEX_ItemHandlerEvaluator(), Identity);
                if (_lazyProductTechSupportHandler == null)
                {
                    throw new MITEBEX_InvalidOperationException((long)ErrorCodes.SystemCoreProductTechSupportNotFound,
                        "Cannot retrieve the Product Tech Support of the System Core. The cause is unknow");

                }
                return _lazyProductTechSupportHandler.DynamicReference as MITEBEX_IContact;
            }
        }

        /// <summary>
        /// Same lookup-and-cache sequence as ProductDeveloper, keyed by _productResellerCode, with
        /// reseller-specific error codes.
        /// </summary>
        public MITEBEX_IContact ProductReseller
        {
            get
            {
                if (_lazyProductResellerHandler != null)
                {
                    return _lazyProductResellerHandler.DynamicReference as MITEBEX_IContact;
                }
                MITEBEX_IProvider contactsService = FindService(_contactsServiceKey) as MITEBEX_IProvider;
                if (contactsService == null)
                {
                    throw new MITEBEX_InvalidOperationException((long)ErrorCodes.SystemCoreProductResellerContactsServiceNotFound,
                        "Cannot retrieve the Product Reseller of the System Core, since no Contacts Service was found");
                }
                _lazyProductResellerHandler = contactsService.GetItem(_productResellerCode, MITEBEX_CacheBehaviour.CacheItem,
                    new MITEBEX_ItemHandlerEvaluator(), Identity);
                if (_lazyProductResellerHandler == null)
                {
                    throw new MITEBEX_InvalidOperationException((long)ErrorCodes.SystemCoreProductResellerNotFound,
                        "Cannot retrieve the Product Reseller of the System Core. The cause is unknow");

                }
                return _lazyProductResellerHandler.DynamicReference as MITEBEX_IContact;
            }
        }

        /// <summary>
        /// Same lookup-and-cache sequence as ProductDeveloper, keyed by _productCustomerCode, with
        /// customer-specific error codes.
        /// </summary>
        public MITEBEX_IContact ProductCustomer
        {
            get
            {
                if (_lazyProductCustomerHandler != null)
                {
                    return _lazyProductCustomerHandler.DynamicReference as MITEBEX_IContact;
                }
                MITEBEX_IProvider contactsService = FindService(_contactsServiceKey) as MITEBEX_IProvider;
                if (contactsService == null)
                {
                    throw new MITEBEX_InvalidOperationException((long)ErrorCodes.SystemCoreProductCustomerContactsServiceNotFound,
                        "Cannot retrieve the Product Customer of the System Core, since no Contacts Service was found");
                }
                _lazyProductCustomerHandler = contactsService.GetItem(_productCustomerCode, MITEBEX_CacheBehaviour.CacheItem,
                    new MITEBEX_ItemHandlerEvaluator(), Identity);
                if (_lazyProductCustomerHandler == null)
                {
                    throw new MITEBEX_InvalidOperationException((long)ErrorCodes.SystemCoreProductCustomerNotFound,
                        "Cannot retrieve the Product Customer of the System Core. The cause is unknow");

                }
                return _lazyProductCustomerHandler.DynamicReference as MITEBEX_IContact;
            }
        }

        public DateTime StartDateTime
        {
            get { return _startDateTime; }
        }

        /// <summary>
        /// Computed on every read from local time. For example, a core created at 10:00 and read at
        /// 12:30 reports 02:30:00. It keeps growing and is never stored.
        /// </summary>
        public TimeSpan Uptime
        {
            get
            {
                return DateTime.Now.Subtract(_startDateTime);
            }
        }

        readonly MITEBEX_StringCode _contactsServiceKey = new MITEBEX_StringCode("MITEBEX_ContactService");
        /// <summary>
        /// Set by the field initializer when the instance is created. FromXmlNode does not read
        /// startDateTime back, so a reloaded core keeps its own creation time.
        /// </summary>
        readonly DateTime _startDateTime = DateTime.Now;
        /// <summary>
        /// Each field gets its own object built from the default's value, so replacing one code
        /// never touches the static default or the other three.
        /// </summary>
        private MITEBEX_StringCode _productCustomerCode = new MITEBEX_StringCode(_defaultDeveloperCode.Value);
        private MITEBEX_StringCode _productTechSupportCode = new MITEBEX_StringCode(_defaultDeveloperCode.Value);
        private MITEBEX_StringCode _productDeveloperCode = new MITEBEX_StringCode(_defaultDeveloperCode.Value);
        private MITEBEX_StringCode _productResellerCode = new MITEBEX_StringCode(_defaultDeveloperCode.Value);
        /// <summary>
        /// Starts empty, and only FromXmlNode replaces it. LoadPlugins walks whatever list is here
        /// when Initialize runs.
        /// </summary>
        private MITEBEX_PluginDescriptorsList _pluginsDiscoveryKeys = new MITEBEX_PluginDescriptorsList();

        /// <summary>
        /// These product properties have private setters; in this class only FromXmlNode assigns
        /// them, so they stay null until it runs.
        /// </summary>
        public string ProductCredits
        {
            get;
            private set;
        }

        public string ProductName
        {
            get;
            private set;
        }

        public Version ProductVersion
        {
            get;
            private set;
        }

        public string ProductTrademark
        {
            get;
            private set;
        }

        public string ProductCopyright
        {
            get;
            private set;
        }

        public string ProductDevelopers
        {
            get;
            private set;
        }
        #endregion

        #region Methods
        public string GetProductCredits()
        {
            string result = String.Empty;
            result += MITEBEX_Utils.GetSimpleParameterValue("Product name", ProductName, 0, false, true,
                MITEBEX_Utils.MITEBEX_ParameterValuePairStyle.ColonSymbol);
            // ProductVersion must be non-null here, because ToString is called on it directly.
            // Before FromXmlNode has run, the auto-property is still null.
            result += MITEBEX_Utils.GetSimpleParameterValue("Version", ProductVersion.ToString(), 0, false, true,
                MITEBEX_Utils.MITEBEX_ParameterValuePairStyle.ColonSymbol);
            result += MITEBEX_Utils.GetSimpleParameterValue("Trademark", ProductTrademark, 0, false, true,
                MITEBEX_Utils.MITEBEX_ParameterValuePairStyle.ColonSymbol);
            result += MITEBEX_Utils.GetSimpleParameterValue("Copyright", ProductCopyright, 0, false, true,
                MITEBEX_Utils.MITEBEX_ParameterValuePairStyle.ColonSymbol);
            result += MITEBEX_Utils.GetSimpleParameterValue("Developers", ProductDevelopers, 0, false, true,
                MITEBEX_Utils.MITEBEX_ParameterValuePairStyle.ColonSymbol);
            return result;
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            return "System core: " + base.ToString();
        }

        public override string Name
        {
            get
            {
                return "Dogma 00";
            }
        }

        /// <summary>
        /// Element name used for this core's own node in the XML.
        /// </summary>
        public override string XmlNodeTagName
        {
            get { return "core"; }
        }

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            // Base data is written first, and the core's own elements are then appended to the
            // same parentNode.
            base.SerializeIntoXmlNode(parentNode);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, Description, _descriptionTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ProductCopyright, _productCopyrightTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ProductCredits, _productCreditsTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ProductDevelopers, _productDevelopersTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ProductName, _productNameTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, ProductTrademark, _productTrademarkTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, ProductVersion, _productVersionTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            // Start time and uptime are written as values captured at the moment of serialization.
            // FromXmlNode ignores both tags.
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _startDateTime, _startDateTimeTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, Uptime, _uptimeTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            // Only the codes are written, not the resolved contacts, so a reloaded core resolves
            // contacts afresh through the contacts service.
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _productCustomerCode, _productCustomerTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _productDeveloperCode, _productDeveloperTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _productResellerCode, _productResellerTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _productTechSupportCode, _productTechSupportTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode(parentNode, _pluginsDiscoveryKeys, _pluginsDiscoveryKeysTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            // Checked before base.FromXmlNode, so neither the base nor this class touches a null
            // node.
            if (nodo == null)
            {
                throw new MITEBEX_ArgumentNullException((long)ErrorCodes.SystemCoreInvalidXMLNode, "nodo", "Unable to deserialize because the given xml node is null");
            }

            base.FromXmlNode(nodo);

            // A missing string element yields string.Empty rather than null. After loading,
            // GetProductCredits and the product properties therefore see empty text.
            Description = SerializationProcessor.FromParentXmlNode_String(nodo, _descriptionTagName, string.Empty);
            ProductCopyright = SerializationProcessor.FromParentXmlNode_String(nodo, _productCopyrightTagName, string.Empty);
            ProductCredits = SerializationProcessor.FromParentXmlNode_String(nodo, _productCreditsTagName, string.Empty);
            ProductDevelopers = SerializationProcessor.FromParentXmlNode_String(nodo, _productDevelopersTagName, string.Empty);
            ProductName = SerializationProcessor.FromParentXmlNode_String(nodo, _productNameTagName, string.Empty);
            ProductTrademark = SerializationProcessor.FromParentXmlNode_String(nodo, _productTrademarkTagName, string.Empty);
            // A new Version() is passed both as the instance and as the fallback, so a missing
            // element leaves a Version rather than null.
            ProductVersion = SerializationProcessor.FromParentXmlNode<Version>(nodo, new Version(), _productVersionTagName, new Version());
            // The current code is passed in, and a fresh clone of the default is given as the
            // fallback, so no field ends up sharing the static default instance. Cached contact
            // handlers are not cleared here.
            _productTechSupportCode = SerializationProcessor.FromParentXmlNode<MITEBEX_StringCode>(nodo, _productTechSupportCode, _productTechSupportTagName, (MITEBEX_StringCode)_defaultDeveloperCode.Clone());
            _productCustomerCode = SerializationProcessor.FromParentXmlNode<MITEBEX_StringCode>(nodo, _productCustomerCode, _productCustomerTagName, (MITEBEX_StringCode)_defaultDeveloperCode.Clone());
            _productDeveloperCode = SerializationProcessor.FromParentXmlNode<MITEBEX_StringCode>(nodo, _productDeveloperCode, _productDeveloperTagName, (MITEBEX_StringCode)_defaultDeveloperCode.Clone());
            _productResellerCode = SerializationProcessor.FromParentXmlNode<MITEBEX_StringCode>(nodo, _productResellerCode, _productResellerTagName, (MITEBEX_StringCode)_defaultDeveloperCode.Clone());
            // This call has no fallback argument. The list read here is what LoadPlugins will
            // iterate, so it must be loaded before Initialize.
            _pluginsDiscoveryKeys = SerializationProcessor.FromParentXmlNode<MITEBEX_PluginDescriptorsList>(nodo, _pluginsDiscoveryKeys, _pluginsDiscoveryKeysTagName);
        }

        /// <summary>
        /// The base service is initialized before any plugin is loaded. Any failure from either
        /// step, including a plugin error already wrapped by LoadPlugins, is wrapped again with the
        /// key and data source in the message.
        /// </summary>
        public override void Initialize(MITEBEX_ICode k, MITEBEX_IDAL ds, MITEBEX_IIdentityProfile identity)
        {
            try
            {
                base.Initialize(k, ds, identity);
                LoadPlugins();
            }
            catch (Exception e)
            {
                throw new MITEBEX_ServiceException((long)ErrorCodes.SystemCoreInitializationException,
                    this, String.Format("Initialization error for key '{0}' using datasource {1}",
                    k, ds), e);
            }
        }

        /// <summary>
        /// Attaches plugins in list order. The first failure is wrapped and rethrown, which stops
        /// the loop. Plugins already connected stay connected, because nothing here undoes them.
        /// </summary>
        protected virtual void LoadPlugins()
        {
            foreach (MITEBEX_PluginDescriptor pluginDescription in _pluginsDiscoveryKeys)
            {
                string pluginType = pluginDescription.AssemblyQualifiedName;
                string pluginCode = pluginDescription.CodeString;
                try
                {
                    // Type.GetType returns null for a name it cannot resolve, so that case is
                    // turned into an explicit PluginTypeNotFound error.
                    Type pluginTypeInfo = Type.GetType(pluginType);
                    if (pluginTypeInfo == null)
                    {
                        throw new MITEBEX_InvalidOperationException((long)ErrorCodes.PluginTypeNotFound,
                            "Cannot resolve the class type for the plugin " + pluginType);
                    }
                    // Goes through the virtual GetPluginConstructor, so a subclass can require a
                    // different constructor signature. It must then also change the argument array
                    // passed to Invoke below.
                    var pluginConstructorInfo = GetPluginConstructor(pluginTypeInfo);
                    if (pluginConstructorInfo == null)
                    {
                        throw new MITEBEX_InvalidOperationException((long)ErrorCodes.PluginConstructorNotFound,
                            "Unable to resolve the constructor for plugin type " + pluginTypeInfo.AssemblyQualifiedName);
                    }
                    // The core itself is passed as the host, together with the descriptor's code
                    // string. A constructed object that is not an MITEBEX_IPlugin fails this cast
                    // and is reported through the catch below.
                    var plugin = (MITEBEX_IPlugin)pluginConstructorInfo.Invoke(new object[] { this, pluginCode });
                    // Connect receives the core's Identity. Nothing here keeps a reference to the
                    // plugin after it is connected.
                    plugin.Connect(Identity);
                }
                catch (Exception e)
                {
                    throw new MITEBEX_InvalidOperationException((long)ErrorCodes.PluginAttachingException,
                        String.Format("Unable to attach the plugin '{0}'", MITEBEX_Utils.SafeCastToString(pluginType)), e);
                }
            }
        }

        /// <summary>
        /// Base attachment runs first. Only services that implement
        /// MITEBEX_IHasXmlScriptingCapabilities are also forwarded to the scripting subsystem.
        /// </summary>
        public override void Attach(MITEBEX_IService s)
        {
            base.Attach(s);
            if (s is MITEBEX_IHasXmlScriptingCapabilities)
            {
                SubscribeScriptingCapabilities((MITEBEX_IHasXmlScriptingCapabilities)s);
            }
        }

        /// <summary>
        /// When no scripting subsystem is found, the engine is silently not subscribed. Nothing
        /// retries for it later, even if the subsystem is attached afterwards.
        /// </summary>
        public void SubscribeScriptingCapabilities(MITEBEX_IHasXmlScriptingCapabilities scriptEngine)
        {
            MITEBEX_ScriptingSubSystem scriptingSubSys = GetScriptingSubSystem();
            if (scriptingSubSys != null)
            {
                scriptingSubSys.SubscribeScriptingCapabilities(scriptEngine);
            }
        }

        private MITEBEX_ScriptingSubSystem GetScriptingSubSystem()
        {
            if (_lazyScriptingSubSystem == null)
            {
                _lazyScriptingSubSystem = this.FindService<MITEBEX_ScriptingSubSystem>();
            }
            return _lazyScriptingSubSystem;
        }

        /// <summary>
        /// Plugins must declare a public constructor taking exactly (MITEBEX_IPluginsHost, string);
        /// GetConstructor returns null otherwise and LoadPlugins reports the plugin as
        /// unattachable.
        /// </summary>
        protected virtual System.Reflection.ConstructorInfo GetPluginConstructor(Type pluginType)
        {
            return pluginType.GetConstructor(new Type[] { typeof(MITEBEX_IPluginsHost), typeof(string) });
        }

        #endregion

        /// <summary>
        /// Publicly settable, and also overwritten by FromXmlNode with string.Empty when the
        /// description element is missing.
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        #region MITEBEX_IValid, MITEBEX_IResettable Members
        /// <summary>
        /// The core is valid once its product data are loaded.
        /// </summary>
        public bool IsValid
        {
            get { return MITEBEX_Utils.HasReadableContent(ProductName) && ProductVersion != null; }
        }

        /// <summary>
        /// Forgets the contacts and the scripting subsystem found so far, so they are searched again.
        /// </summary>
        public void Reset()
        {
            // Call this after FromXmlNode changes the contact codes. Otherwise the properties keep
            // returning contacts from the handlers cached under the old codes.
            _lazyProductCustomerHandler = null;
            _lazyProductTechSupportHandler = null;
            _lazyProductDeveloperHandler = null;
            _lazyProductResellerHandler = null;
            _lazyScriptingSubSystem = null;
        }
        #endregion

        /// <summary>
        /// Each concrete core decides which data source a given plugin uses.
        /// </summary>
        public abstract MITEBEX_IDAL GetPluginDataSource(MITEBEX_IPlugin plugin);
    }
}
