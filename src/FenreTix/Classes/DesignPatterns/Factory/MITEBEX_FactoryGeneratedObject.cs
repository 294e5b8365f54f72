using FenreTix.Classes.Utils;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Security;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Reflection;
using FenreTix.Classes.DesignPatterns.Provider;
using FenreTix.Classes.DesignPatterns.Adapter;
using System;
using System.Xml;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using log4net;

namespace FenreTix.Classes.DesignPatterns.Factory {

    /// <summary>
    /// Base class for a generic product of a generic factory (abstract product).
    /// Support object IO (retrieve and store) and the full metadata features
    /// support.
    /// This object supports also the generic factory creator code caused by the
    /// constructor restriction.
    /// You still need a concrete code type to be used as code of the object ( it's a
    /// do-it-yourself MITEBEX_ICode implementation )
    /// </summary>
    [ComVisible(true)]
    abstract public class MITEBEX_FactoryGeneratedObject : MITEBEX_XmlSerializableDeserializable, MITEBEX_IFactoryGeneratedObject {

        /// <summary>
        /// These tag names are the XML element names for the serialized state; renaming one makes
        /// data written earlier unreadable.
        /// </summary>
        private const string _codeTagName = "code";
        private const string _extendedPropertiesTagName = "extendedProperties";
        private const string _extendedMetadataTagName = "extendedMetadata";
        protected MITEBEX_ICode _code;
        protected MITEBEX_IItemHandler _myHandler;
        protected readonly MITEBEX_IAbstractFactory _creatorFactory;
        private XmlDocument _extendedMetadata;
        /// <summary>
        /// Starts as an empty bag so ExtendedProperties is never null before deserialization,
        /// although FromXmlNode replaces the instance.
        /// </summary>
        private MITEBEX_XmlSerializablePropertyBag _extendedProperties = new MITEBEX_XmlSerializablePropertyBag();
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_FactoryGeneratedObject));

        /// <summary>
        /// Generic constructor for serializable objects.
        /// </summary>
        protected MITEBEX_FactoryGeneratedObject() { }

        /// <summary>
        /// <para>Subclasses should implements the constructor with an abstract factory.</para>
        /// </summary>
        /// <exception cref="MITEBEX_ArgumentNullException">
        /// If the given parameter is null
        /// </exception>
        protected MITEBEX_FactoryGeneratedObject(MITEBEX_IAbstractFactory creatorFactory) {
            if (creatorFactory == null) {
                // Only the factory constructor guards against a missing factory; the parameterless
                // and serialization constructors leave _creatorFactory null.
                throw new MITEBEX_ArgumentNullException(945L, "creatorFactory", "Cannot allocate a new " + this.GetType().Name + " without a valid creator factory");
            }
            // The code comes from the subclass override while the base constructor is still
            // running, so the override must not depend on fields of the subclass.
            this._code = GetNewCodeInstance();
            this._creatorFactory = creatorFactory;
        }

        /// <summary>
        /// Create a new instance of the object deserializing the internal data from the
        /// given serialization info
        /// </summary>
        /// <param name="info">serialization info</param>
        protected MITEBEX_FactoryGeneratedObject(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Subclasses must return a new instance of a code of desired type, used to
        /// successifully deserialize the value of the code.
        /// </summary>
        /// <returns>the code instance to be used for serialization and deserialization</returns>
        protected abstract MITEBEX_ICode GetNewCodeInstance();

        #region MITEBEX_IFactoryGeneratedObject Members

        /// <summary>
        /// This property can be used to set the unique element identity.
        /// </summary>
        [Description("The identification code of the item"),
        Category("Identification"),
        Browsable(true)]
        virtual public MITEBEX_ICode Code {
            get { return _code; }
            set {
                if (value == null) {
                    throw new MITEBEX_ArgumentNullException(946L, "value", "Cannot assign a null code");
                }
                // A subclass instance of the expected code type is accepted, while a sibling type
                // that implements MITEBEX_ICode is rejected.
                if (!MITEBEX_UtilsReflection.IsInstanceDerivedFromType(value, GetCodeType())) {
                    throw new MITEBEX_ArgumentException(947L, "Cannot assign a code of type " + value.GetType().FullName + ". Codes must be or inherits from " + GetCodeType().FullName);
                }
                _code = value;
            }
        }

        /// <summary>
        /// Gets the Type of the code returned by the factory.
        /// </summary>
        protected Type GetCodeType() {
            // A new code instance is created each time only to read its runtime type, so
            // GetNewCodeInstance must be cheap and free of side effects.
            MITEBEX_ICode c = GetNewCodeInstance();
            if (c == null) {
                throw new MITEBEX_Exception(948, "Implementation error, the GetNewCodeInstance doesn't returns a valid code instance !");
            }
            return c.GetType();
        }

        /// <summary>
        /// Returns the value of the inner code.
        /// Sets the value of the inner code string value.
        /// </summary>
        [MITEBEX_DataInterfaceField(MITEBEX_Direction.InputOutput, MITEBEX_KeyType.PrimaryKey)]
        virtual public string CodeString {
            get {
                // Objects built by the parameterless constructor have no code yet, so the key
                // reads as an empty string.
                if (_code == null) {
                    return String.Empty;
                }
                return _code.Value;
            }
            set {
                if (_code == null) {
                    // The code object is created lazily so the key string can be set on an object
                    // that was created without a factory.
                    _code = GetNewCodeInstance();
                }
                _code.Value = value;
            }
        }

        /// <summary>
        /// Get the generic extended properties container.
        /// </summary>
        [Description("Extended properties of the item"),
        Category("Features"),
        Browsable(true),
        MITEBEX_DataInterfaceField(MITEBEX_Direction.InputOutput, MITEBEX_KeyType.DataField)]
        public MITEBEX_IXmlSerializablePropertyBag ExtendedProperties {
            get { return _extendedProperties; }
        }

        /// <summary>
        /// Gets the extended metadata document associated to this object.
        /// </summary>
        [Description("Extended metadata of the item"),
        Category("Features"),
        Browsable(true),
        MITEBEX_DataInterfaceField(MITEBEX_Direction.InputOutput, MITEBEX_KeyType.DataField)]
        public XmlDocument ExtendedMetadata {
            set { _extendedMetadata = value; }
            get { return _extendedMetadata; }
        }


        /// <summary>
        /// Get the parent item handler.
        /// </summary>
        public MITEBEX_IItemHandler ParentItemHandler {
            get { return _myHandler; }
            set { _myHandler = value; }
        }

        /// <summary>
        /// Get the creator instance used to create this class.
        /// </summary>
        public MITEBEX_IAbstractFactory CreatorFactory {
            get { return _creatorFactory; }
        }

        /// <summary>
        /// Save the serialized data to the given data source.
        /// Using this method and initialize() method it's possible to persist your objects.
        /// You need to implement your own DAL.
        /// </summary>
        /// <param name="ds">non null data source</param>
        /// <param name="saveMode">the save mode used</param>
        /// <param name="identity">the identity used to proceed</param>
        /// <exception cref="MITEBEX_ArgumentException">If ds param is null</exception>
        /// <exception cref="MITEBEX_Exception">If there is an error during DAL operation</exception>
        public void SaveToDataSource(MITEBEX_IDAL ds, MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity) {
            if (ds == null) {
                throw new MITEBEX_ArgumentException(949L, "Can't save the current instance (" + this + ") in " + saveMode + " mode using a null data source and the identity " + identity);
            }
            if (_log.IsDebugEnabled) {
                _log.Debug("Saving data of " + this + " to datasource " + ds + " for identity " + identity);
            }
            try {
                // The whole object is serialized and passed with Code as the key, so the stored
                // record follows whatever code the object holds at this moment.
                ds.SaveData(ToXmlNode(), Code, saveMode, identity);
            } catch (Exception e) {
                // Any data layer failure is wrapped, so callers see only MITEBEX_Exception with the
                // original error as the inner exception.
                throw new MITEBEX_Exception(950L, "SaveToDataSource: Can't save the current instance (" + this + ") in " + saveMode + " mode using the identity " + identity, e);
            }
            if (_log.IsDebugEnabled) {
                _log.Debug("Data saved of " + this + " to datasource " + ds + " for identity " + identity);
            }
        }

        /// <summary>
        /// Initialize a newly created instanced loading data from the given data source.
        /// At end of this function, the xml serialization must have used the input xml node .
        /// to restore the object.
        /// Using this method and SaveToDataSource() method it's possible to persist your objects.
        /// You need to implement your own DAL.
        /// </summary>
        /// <param name="k">key of the object</param>
        /// <param name="ds">non null origin data source</param>
        /// <param name="identity">identity used to load the data</param>
        /// <exception cref="MITEBEX_ArgumentException">If ds param is null</exception>
        /// <exception cref="MITEBEX_Exception">If there is an error during DAL operation</exception>
        public void Initialize(MITEBEX_ICode k, MITEBEX_IDAL ds, MITEBEX_IIdentityProfile identity) {
            if (ds == null) {
                throw new MITEBEX_ArgumentException(951L, "Can't initialize the current instance for key '" + k + "' using a null data source");
            }
            if (_log.IsDebugEnabled) {
                _log.Debug("Initializing from datasource " + ds + " for key '" + k + "'");
            }
            try {
                // The key is validated before any load, so a key the code type refuses fails early
                // and the data layer is never called with it.
                CheckCodeString(k);
                XmlNode n = ds.LoadData(k, identity);
                // The loaded node goes to the virtual overload, so a subclass override runs for
                // data loaded from a data source too.
                Initialize(k, n, identity);
            } catch (Exception e) {
                throw new MITEBEX_Exception(952L, "Initialization error for key '" + k + "' using datasource " + ds, e);
            }
            if (_log.IsDebugEnabled) {
                _log.Debug("Initialized from datasource " + ds + " for key " + k);
            }
        }

        protected virtual void CheckCodeString(MITEBEX_ICode code) {
            if (code == null) {
                throw new MITEBEX_ArgumentNullException(955L, _codeTagName, "A null code is not allowed");
            }
            // The key value is checked only by assigning it to a new code instance; a code type
            // that throws on bad values rejects the key here.
            MITEBEX_ICode c = GetNewCodeInstance();
            c.Value = code.Value;
        }

        /// <summary>
        /// Initialize this instance with the data contained in the given xml node.
        /// This is the main initialization for this class, carrying all other
        /// inialization types.
        /// </summary>
        /// <param name="k">key of the object</param>
        /// <param name="data">xml data payload of the object</param>
        /// <param name="identity">identity used to eventually fetch other payloads</param>
		virtual public void Initialize(MITEBEX_ICode k, XmlNode data, MITEBEX_IIdentityProfile identity) {
			if (_log.IsDebugEnabled) {
				_log.Debug("Initializing for key " + k);
			}
			// Deserialization replaces the code with the one stored in the XML, so it can differ
			// from k if the stored data holds another key.
			FromXmlNode(data);
		}

		/// <summary>
		/// Delete the data associated to the given file. To process the delete, provide
		/// an identity used by implemented datasource.
		/// </summary>
		/// <param name="ds">datasource instance</param>
		/// <param name="identity">used identity</param>
		public void DeleteOnDataSource(MITEBEX_IDAL ds, MITEBEX_IIdentityProfile identity) {
			if (ds == null) {
				throw new MITEBEX_ArgumentException(958L, "Can't delete the current instance using a null data source");
			}
			if (_log.IsDebugEnabled) {
				_log.Debug("Deleting current object (" + this + ") from datasource " + ds);
			}
			try {
				ds.DeleteData(Code, identity);
			} catch (Exception e) {
				throw new MITEBEX_Exception(959, "Delete error", e);
			}
			if (_log.IsDebugEnabled) {
				_log.Debug("Deleted current object (" + this + ") from datasource " + ds);
			}
		}

		#endregion

		#region MITEBEX_ISave Members

		/// <summary>
		/// Using the parent handler's origin for a factory generated object, save the 
		/// data and then the children of this object.
		/// </summary>
		/// <exception cref="MITEBEX_SaveException">If the object can't be saved or any inner error happens during saving</exception>
        public virtual void SaveData(MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity) {
            // Checked before the try block, so a refusal comes out as its own save exception
            // (1219) and is not wrapped as 1218.
            if (!CanSave) {
                throw new MITEBEX_SaveException(1219, this, "Can't save the current object, because the serialization support doesn't allow to proceed: " + this.ToString());
            }
            try {
                // The object itself is saved before its children, so children are written only
                // after the parent save has succeeded.
                SaveToDataSource(ParentItemHandler.CreatorFactory.Source, saveMode, identity);
                SaveChildren(saveMode, identity);
            } catch (Exception e) {
                throw new MITEBEX_SaveException(1218, this, "Save error", e);
            }
		}

		virtual protected void SaveChildren(MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity) {
			// It's not an error, subclasses may not have children to be saved.
		}

		/// <summary>
		/// Check if this metadata instance can save different copies of same metadata under different keys.
		/// This is done to avoid sinchronization problems when saving data under different keys. To enforce
		/// the key integrity, the metadata object must place a restriction against the save of different copies
		/// under two different keys or any "key changing" save.
		/// <example><para>Consider the object with key A. If you initialize a new instance with the key B, you
		/// obtain a second instance of the object, with same identity data. Saving the second instance should
		/// throw the exception, preventing the save of this object under the key B.</para></example>
		/// </summary>
		[MITEBEX_DataInterfaceField(MITEBEX_Direction.Output, MITEBEX_KeyType.DataField)]
		public bool CanSave {
            get {
                if (ParentItemHandler == null) {
                    return false;
                }
                if (ParentItemHandler.CreatorFactory == null) {
                    return false;
                }
                if (ParentItemHandler.CreatorFactory.Source == null) {
                    return false;
                }
                // The permission check always uses a super administrator identity, not the
                // identity passed to SaveData.
                if (!ParentItemHandler.CreatorFactory.Source.CheckIfDataSaveIsAllowed(Code, MITEBEX_IdentityProfile.CreateSuperAdministrator())) {
                    return false;
                }
                return true;
            }
		}

		#endregion

		#region MITEBEX_IInitialize Members

		/// <summary>
		/// Overloaded initialize. For abstract factory generated objects will setup to default source
		/// given by abstract creator.
		/// </summary>
		/// <param name="k">key of the object</param>
		/// <param name="identity">identity used to load the data</param>
		public void Initialize(MITEBEX_ICode k, MITEBEX_IIdentityProfile identity) {
            if (k == null) {
                throw new MITEBEX_ArgumentNullException(960L, "k", "Can't initialize the current instance using a null key");
            }
            // A null parent handler or factory ends in a NullReferenceException, which the inner
            // Initialize does not wrap because it happens before that call.
            Initialize(k, ParentItemHandler.CreatorFactory.Source, identity);
		}

		#endregion

		#region MITEBEX_IDelete Members

        /// <summary>
        /// Delete the data from the default source for parent handler
        /// (fetched from abstract creator).
        /// </summary>
        public void Delete(MITEBEX_IIdentityProfile identity) {
            try {
                DeleteOnDataSource(ParentItemHandler.CreatorFactory.Source, identity);
                // The deletion is reported only once, and only after the data layer delete has
                // succeeded.
                if (!ParentItemHandler.IsInstanceDeleted) {
                    ParentItemHandler.NotifyDeletion();
                }
            } catch (Exception e) {
                throw new MITEBEX_Exception(961, "Delete error in object: " + this, e);
            }
        }

		#endregion

		#region MITEBEX_IXmlSerializableDeserializable Members

		override public void SerializeIntoXmlNode(XmlNode parentNode) {
			base.SerializeIntoXmlNode(parentNode);
			// The code is written first under the "code" tag; FromXmlNode reads the same three
			// tags back by name.
			SerializationProcessor.SerializeIntoXmlNode_IXmlSerializable(parentNode, _code, _codeTagName, MITEBEX_TypeSerializationMode.DontSerialize);
			SerializationProcessor.SerializeIntoXmlNode_IXmlSerializable(parentNode, _extendedProperties, _extendedPropertiesTagName, MITEBEX_TypeSerializationMode.DontSerialize);
			SerializationProcessor.SerializeIntoXmlNode_EmbeddedXmlDocumentRoot(parentNode, _extendedMetadata, _extendedMetadataTagName, MITEBEX_TypeSerializationMode.DontSerialize);
		}

		override public void FromXmlNode(XmlNode nodo) {
			if (nodo == null) {
                throw new MITEBEX_ArgumentNullException(962L, "nodo", "Unable to deserialize " + GetType().Name + " because the given xml node is null");
			}
			try {
				// A code instance must exist before deserialization because the deserializer fills
				// the given instance and falls back to it.
				if (_code == null) {
					_code = GetNewCodeInstance();
				}
				// The deserialized result replaces the field, so the stored code wins over any
				// code set before loading.
				_code = SerializationProcessor.FromParentXmlNode_IXmlDeserializable<MITEBEX_ICode>(nodo, _codeTagName, _code);
				_extendedProperties = SerializationProcessor.FromParentXmlNode_IXmlDeserializable<MITEBEX_XmlSerializablePropertyBag>(nodo, _extendedPropertiesTagName, _extendedProperties);
                _extendedMetadata = SerializationProcessor.FromParentXmlNode_EmbeddedXmlDocumentRoot(nodo, _extendedMetadataTagName, _extendedMetadata);
            } catch (Exception e) {
				throw new MITEBEX_DeserializationException(1139L, "Unable to deserialize " + GetType().Name, e);
			}
		}


		#endregion
		#region Other stuff

		/// <summary>
		/// Defined through == so that both operators always give opposite results.
		/// </summary>
		public static bool operator !=(MITEBEX_FactoryGeneratedObject l1, MITEBEX_FactoryGeneratedObject l2) {
			return !(l1 == l2);
		}

		public static bool operator ==(MITEBEX_FactoryGeneratedObject l1, MITEBEX_FactoryGeneratedObject l2) {
			if (Object.ReferenceEquals(l1, l2)) {
				return true;
			}
			if (Object.ReferenceEquals(l1, null) || Object.ReferenceEquals(l2, null)) {
				return false;
			}
			// Two distinct objects are equal when their codes match, even if their types differ;
			// two objects without a code are also equal because both read as an empty string.
			if (l1.CodeString == l2.CodeString) {
				return true;
			}
			return false;
		}

		override public bool Equals(Object obj) {
			if (obj == null) {
				return false;
			}
			MITEBEX_IFactoryGeneratedObject o = obj as MITEBEX_IFactoryGeneratedObject;
			if (o != null) {
				// Any MITEBEX_IFactoryGeneratedObject with the same code string is equal, which
				// matches the hash code built from CodeString.
				return CodeString == o.CodeString;
			}
			return false;
		}

		override public String ToString() {
			return String.Format("Factory generated object '{0}'", CodeString);
		}

		override public int GetHashCode() {
			// The hash comes from the key, so changing Code while the object is in a hash set or
			// dictionary breaks the lookup.
			return MITEBEX_Utils.SafeCastToString(CodeString).GetHashCode();
		}

		#endregion
	}
}
