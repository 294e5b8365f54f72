namespace FenreTix.Classes.DataSource {
    using System;
    using System.Xml;
    using System.Runtime.Serialization.Formatters.Binary;
    using FenreTix.Classes.Security;
    using FenreTix.Classes.Codes;
    using FenreTix.Classes.GenericInterfaces;
    using FenreTix.Classes.Utils;
    using FenreTix.Classes.Xml;
    using System.Runtime.InteropServices;
    using log4net;
    using FenreTix.Classes.Services;
    [ComVisible(true)]
    public abstract class MITEBEX_ReadOnlyDAL: MITEBEX_XmlSerializableDeserializable, MITEBEX_IReadOnlyDAL {
        /// <summary>
        /// Name of the xml code string tag
        /// </summary>
        private const string _codeStringTagName="codeString";
        /// <summary>
        /// Name of the code id string tag
        /// </summary>
        private const string _codeTypeTagName="codeType";

        /// <summary>
        /// Environment hook structure to use when loading or retrieving some data
        /// </summary>
        private readonly MITEBEX_IService _environmentHook;

        /// <summary>
        /// Raised when this dal is about to load some piece of data.
        /// This event can be handled by external components that try
        /// to detect all the databases used by the application
        /// </summary>
        public event EventHandler<MITEBEX_DataSourceLoadingEventArgs> DataLoading;

        /// <summary>
        /// Raised after one of the load methods has been called
        /// </summary>
        public event EventHandler<MITEBEX_DataSourceLoadedEventArgs> DataLoaded;

        #region Build methods
        /// <summary>
        /// Builds the object given therequired parameters
        /// </summary>
        /// <exception cref="MITEBEX_ArgumentNullException">Thrown when the <paramref name="environmentHook">environmentHook</paramref> is null</exception>
        public MITEBEX_ReadOnlyDAL(MITEBEX_IService environmentHook)
        {
            if(environmentHook==null) {
                // The message concatenates this, which calls ToString and reads CodeString. At
                // this point CodeString is still the empty initial value.
                throw new MITEBEX_ArgumentNullException(MITEBEX_DebugTokens.Token1255, "environmentHook", "Unable to allocate '"+this+"' using a null "+typeof(MITEBEX_IService));
            }

            // The hook is readonly and checked non-null, so Parent never returns null.
            this._environmentHook=environmentHook;
        }
        #endregion Build methods
        
        #region Public methods
        /// <summary>
        /// Gets the string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString() {
            // The output shows the runtime type and the code, for example "SomeDal(abc)" when the
            // type is SomeDal and the code is abc. It is used in every exception message of this
            // class.
            return this.GetType()+"("+this.CodeString+")";
        }


        /// <summary>
        /// Loads some data from this dal.
        /// It is mainly a wrapper method to the <see cref="ExecuteLoadData">ExecuteLoadData</see>
        /// one, with the intent to execute some common actions before or after the loading
        /// </summary>
        public XmlNode LoadData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity) {
            // The DataLoading handlers always run before the subclass load, so they see every
            // request. If ExecuteLoadData throws, DataLoaded is never raised for that call.
            PreLoadData(key, identity);
            XmlNode res=this.ExecuteLoadData(key, identity);
            // The handlers receive the same node that is returned to the caller, including a null
            // one if the subclass returned null.
            PostLoadData(key, res, identity);
            return res;
        }

        /// <summary>
        /// Common ierarchical "pre-loading data" features for all the DALs
        /// </summary>
        protected virtual void PreLoadData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity) {
            // The null test is needed because raising an event with no subscribers would throw a
            // NullReferenceException.
            if(DataLoading!=null) {
                DataLoading(this, new MITEBEX_DataSourceLoadingEventArgs(key, identity));
            }
        }

        /// <summary>
        /// Common ierarchical "post-loading data" features for all the DALs
        /// </summary>
        protected virtual void PostLoadData(MITEBEX_ICode key, XmlNode data, MITEBEX_IIdentityProfile identity) {
            if(DataLoaded!=null) {
                DataLoaded(this, new MITEBEX_DataSourceLoadedEventArgs(data, key, identity));
            }
        }

        /// <summary>
        /// Implements the method to use to load some piece of data from this dal
        /// </summary>
        protected abstract XmlNode ExecuteLoadData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);
        #endregion Public methods
        
        #region Protected methods
        /// <summary>
        /// Actually returns the authorization manager related with this object
        /// </summary>
        protected abstract MITEBEX_IAuthorizationManager GetAuthorizationManager();
        #endregion Protected methods

        #region Backing fields
        /// <summary>
        /// Property backing field
        /// </summary>
        private string _codeString=string.Empty; 
        #endregion Backing fields

        #region Logging
        /// <summary>
        /// Log4net logger
        /// </summary>
        private static ILog _log=LogManager.GetLogger(typeof(MITEBEX_ReadOnlyDAL));
        #endregion Logging
        
        #region MITEBEX_IHasAuthorizationManager interface
        /// <summary>
        /// Gets the authorizationmanager which is the authorization manager of this object parent
        /// </summary>
        public MITEBEX_IAuthorizationManager AuthorizationManager {
            get {
                // This delegates to the subclass on every read, so no manager is cached here.
                return GetAuthorizationManager();
            }
        }
        #endregion MITEBEX_IHasAuthorizationManager interface

        #region MITEBEX_IHasCodeString
        /// <summary>
        /// Gets the string code which identifies the object enclosed in the MITEBEX_ICode.
        /// We need a string code because, most of the times, a string code contains
        /// much less informations than the others and therefore it allows to do
        /// some serialization tasks in an much smaller quantity of space and time
        /// (Think about a network transamission of some objects...)
        /// </summary>
        /// <seealso cref="Code"/>
        /// <seealso cref="CodeType"/>
        public string CodeString {
            get {
                return this._codeString;
            }
            set {
                // This keeps CodeString readable for every assignment made through the property;
                // only FromXmlNode can leave it empty.
                if(!MITEBEX_Utils.HasReadableContent(value)) {
                    throw new MITEBEX_ArgumentException(MITEBEX_DebugTokens.Token1275, "Cannot set an empty or null code into "+this, "value");
                }

                this._codeString=value;
            }
        }
        #endregion MITEBEX_IHasCodeString

        #region MITEBEX_IHasCodeType<MITEBEX_ICode> interface
        /// <summary>
        /// Informs about the type of the code that this object is able
        /// to accept as an argument of its load methods
        /// </summary>
        public Type CodeType { get; set; }
        #endregion MITEBEX_IHasCodeType<MITEBEX_ICode> interface

        #region MITEBEX_IHasCode<MITEBEX_ICode> interface
        /// <summary>
        /// Gets or sets the code which identifies the object
        /// </summary>
        public MITEBEX_ICode Code {
            get {
                // A new MITEBEX_StringCode is built on every read, so two reads give two separate
                // instances. It wraps only the string and ignores CodeType.
                return new MITEBEX_StringCode(this.CodeString);
            }
            set {
                if(value==null) {
                    throw new MITEBEX_ArgumentNullException(MITEBEX_DebugTokens.Token1274, "value", "Cannot set a null code into "+this);
                }

                // The value goes through the CodeString setter, so a code whose Value is empty or
                // unreadable is rejected there.
                this.CodeString=value.Value;
            }
        }
        #endregion MITEBEX_IHasCode interface

        #region MITEBEX_IValid interface
        /// <summary>
        /// Tells if this MITEBEX_ReadOnlyDAL object is valid or not.
        /// A valid object is one that can be successfully saved
        /// </summary>
        public bool IsValid {
            get {
                // Validity depends only on the code string. A null CodeType still counts as valid
                // and is saved as an empty name.
                return MITEBEX_Utils.HasReadableContent(this.CodeString);
            }
        }
        #endregion MITEBEX_IValid interface

        #region MITEBEX_IHasParent<MITEBEX_IService> interface
        /// <summary>
        /// Points to the environment hook structure to use
        /// when loading or retrieving some data.
        /// </summary>
        public MITEBEX_IService Parent {
            get {
                return this._environmentHook;
            }
        }
        #endregion MITEBEX_IHasParent<MITEBEX_IService> interface

        #region MITEBEX_IXmlSerializable interface
        /// <summary>
        /// Serializes the current object into a xml node
        /// </summary>
        public override void SerializeIntoXmlNode(XmlNode parentNode) {
            base.SerializeIntoXmlNode(parentNode);

            // The base class serializes before this check. If the object is invalid, parentNode
            // may already hold the base content when the exception is thrown.
            if(!this.IsValid) {
                throw new MITEBEX_InvalidOperationException(MITEBEX_DebugTokens.Token1246, "Cannot serialize an invalid "+(this.GetType())+"("+this+")");
            }

            this.SerializationProcessor.SerializeIntoXmlNode_String(parentNode, _codeString, _codeStringTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            // A null CodeType is written as an empty string. On load, that blank name is allowed
            // through the check in FromXmlNode, so a missing type survives a save and load without
            // raising an error.
            this.SerializationProcessor.SerializeIntoXmlNode_String(parentNode, (this.CodeType==null? string.Empty : this.CodeType.AssemblyQualifiedName), _codeTypeTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }
        #endregion MITEBEX_IXmlSerializable interface

        #region MITEBEX_IXmlDeserializable interface
        /// <summary>
        /// Deserializes the content of the current object from a xml node.
        /// </summary>
        public override void FromXmlNode(XmlNode nodo) {
            // The field is written directly, bypassing the CodeString setter, so a missing or
            // empty codeString tag is accepted here without an exception. The object then reports
            // IsValid as false and cannot be serialized again until a code is set.
            this._codeString=this.SerializationProcessor.FromParentXmlNode_String(nodo, _codeStringTagName, string.Empty);
            string typeName=this.SerializationProcessor.FromParentXmlNode_String(nodo, _codeTypeTagName, string.Empty);

            if (_log.IsDebugEnabled) {
                _log.DebugFormat("Trying to resolve type name '{0}'...", typeName);
            }
            // Type.GetType returns null rather than throwing when the name cannot be resolved.
            // This is why the serializer writes AssemblyQualifiedName: a name carrying its
            // assembly can be resolved outside the calling assembly.
            this.CodeType=Type.GetType(typeName);
            if (_log.IsDebugEnabled) { 
                _log.DebugFormat("Loaded type '{0}' from type name '{1}'", this.CodeType, typeName);
            }

            // This throws only when a type name was stored but could not be resolved. A missing or
            // blank name leaves CodeType null without an error, so the failure shows up later in
            // GetNewCode instead.
            if(MITEBEX_Utils.HasReadableContent(typeName) && this.CodeType==null) {
                throw new MITEBEX_InvalidOperationException(MITEBEX_DebugTokens.Token1279, "The DAL '"+this+"' is unable to resolve the code type '"+typeName+"'");

             }
        }
        #endregion MITEBEX_IXmlDeserializable interface

        /// <summary>
        /// Generic method to create a new code instance of a certain type.
        /// </summary>
        public MITEBEX_ICode GetNewCode(string codeValue) {
            if(CodeType==null) {
                throw new MITEBEX_InvalidOperationException(MITEBEX_DebugTokens.Token1278, "The DAL '"+this+"' cannot generate a new code, since a code type hasn't been specified");
            }
            
            // CodeType must have a public constructor that takes a single string. Otherwise
            // Activator throws, and the cast fails if the type does not implement MITEBEX_ICode.
            return (MITEBEX_ICode)Activator.CreateInstance(CodeType, codeValue);
        }
    } // end of class
} // end of namespace
