/*
 * Holds the data access objects of one service and rebuilds them from XML. Each item is written
 * with its assembly-qualified class name. On reading, that name is resolved, the type is created
 * with the owning service passed to its constructor, and the new object then loads its own
 * settings from the node. Every constructor requires a parent service and rejects null. Items
 * match by reference or by code string.
 */
using FenreTix.Classes.Xml;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using log4net;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Services;
using FenreTix.Classes.DesignPatterns.Factory;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public sealed class MITEBEX_DALList : MITEBEX_XmlSerializableDeserializableList<MITEBEX_IDAL>, MITEBEX_IHasParent<MITEBEX_IService>, MITEBEX_IGenericAbstractFactory<MITEBEX_IDAL>
    {
        private static ILog _log = LogManager.GetLogger(typeof(MITEBEX_DALList));

        /// <summary>
        /// Owning service, set once by SetParent and handed to each DAL created during
        /// deserialization.
        /// </summary>
        MITEBEX_IService _parent;

        public MITEBEX_DALList(MITEBEX_IService parent)
        {
            this.SetParent(parent);
        }

        public MITEBEX_DALList(MITEBEX_IService parent, MITEBEX_IDAL item)
            : base(item)
        {
            this.SetParent(parent);
        }

        public MITEBEX_DALList(MITEBEX_IService parent, MITEBEX_IDAL[] array)
            : base(array)
        {
            this.SetParent(parent);
        }

        public MITEBEX_DALList(MITEBEX_IService parent, List<MITEBEX_IDAL> list)
            : base(list)
        {
            this.SetParent(parent);
        }

        public MITEBEX_DALList(MITEBEX_IService parent, MITEBEX_XmlWeakTypedSerializableDeserializableList<MITEBEX_IDAL> srcList)
            : base(srcList)
        {
            this.SetParent(parent);
        }

        public MITEBEX_IService Parent { get { return this._parent; } }

        #region MITEBEX_XmlSerializableDeserializableList<MITEBEX_IDAL> members

        /// <summary>
        /// Reads the type attribute and rejects it if it is missing or blank. It then resolves the
        /// name with Type.GetType, which returns null for an unknown name instead of throwing, and
        /// creates the instance. The resolved type needs a public constructor that takes the parent
        /// service, or Activator.CreateInstance throws.
        /// </summary>
        protected override MITEBEX_IDAL GetNewItemInstance(System.Xml.XmlNode n)
        {
            XmlAttribute typeAttr = n.Attributes[SerializationProcessor.TypeTagName];
            if (typeAttr == null) { throw new MITEBEX_InvalidOperationException(1263, "Cannot deserialize an item of type '" + typeof(MITEBEX_IDAL) + "', because the given node doesn't contain a valid '" + SerializationProcessor.TypeTagName + "' attribute: " + n.OuterXml); }

            string typeName = typeAttr.Value;

            if (!typeName.HasReadableContent()) { throw new MITEBEX_InvalidOperationException(1256, "Cannot create a new " + typeof(MITEBEX_IDAL) + ", unable to get a valid AssemblyQualifiedName from the given " + typeof(XmlNode)); }
            _log.Debug("DAL class to resolve is '" + typeName + "'");
            Type type = Type.GetType(typeName);

            if (type == null) { throw new MITEBEX_InvalidOperationException(1257, "Cannot create a new " + typeof(MITEBEX_IDAL) + ", unable to resolve the type '" + typeName + "'"); }
            _log.Debug("DAL class resolved as '" + type.AssemblyQualifiedName + "'");

            MITEBEX_IDAL result = (MITEBEX_IDAL)Activator.CreateInstance(type, this.Parent);
            if (result == null) { throw new MITEBEX_InvalidOperationException(1257, "Cannot create a new " + type.FullName + " instance"); }

            _log.Debug("DAL of type '" + type.AssemblyQualifiedName + "' has been created: '" + result + "'");

            // The DAL reads the node only after it has been built, so its constructor sees the
            // parent but not the XML settings.
            result.FromXmlNode(n);

            _log.Debug("DAL initialized: '" + result + "'");

            return result;
        }

        protected override void SerializeItem(XmlNode parentNode, MITEBEX_IDAL item)
        {
            // Writing the assembly-qualified class name is what lets GetNewItemInstance find the
            // concrete type again.
            SerializationProcessor.SerializeIntoXmlNode(parentNode, item, this.GetInnerElementTagName(), MITEBEX_TypeSerializationMode.ClassAssemblyQualifiedName);
        }

        public override bool AllowDuplicatedItems()
        {
            return false;
        }

        public override bool AllowNullItems()
        {
            return false;
        }

        public override bool CheckItemsValidityByReflectionInspection()
        {
            return true;
        }

        public override string GetInnerElementTagName()
        {
            return "dal";
        }

        /// <summary>
        /// Two DALs count as the same when they are the same object or share CodeString. Two
        /// separate instances with one code are therefore treated as duplicates.
        /// </summary>
        public override bool Contains(MITEBEX_IDAL item)
        {
            if (item == null) { return false; }

            foreach (MITEBEX_IDAL dal in this)
            {
                if (dal == item)
                {
                    return true;
                }

                if (dal.CodeString == item.CodeString)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region utils

        /// <summary>
        /// Linear search that returns the first DAL whose Code.Value equals the key's Value, or
        /// null when none matches.
        /// </summary>
        public MITEBEX_IDAL GetItem(Codes.MITEBEX_ICode key, Security.MITEBEX_IIdentityProfile identity)
        {
            foreach (MITEBEX_IDAL iDAL in this)
            {
                if (iDAL.Code.Value == key.Value)
                {
                    return iDAL;
                }
            }
            return null;
        }

        #endregion

        #region private utils

        /// <summary>
        /// Called by each constructor after the base list has taken any initial items.
        /// </summary>
        private void SetParent(MITEBEX_IService parent)
        {
            if (parent == null) { throw new MITEBEX_ArgumentNullException(1256, "parent", "Unable to allocate '" + this + "' using a null " + typeof(MITEBEX_IService)); }
            this._parent = parent;
        }

        #endregion
    }
}
