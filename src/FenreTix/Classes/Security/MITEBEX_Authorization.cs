/*
 * Pairs an entity string with an Allow, Deny or Unspecified action. It writes both as child
 * elements of an authorization node, storing the action by its enum name, and reads them back in
 * FromXmlNode. Clone copies both fields into a new instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// An authorization rule, serialized as &lt;authorization&gt; with its entity and action.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_Authorization : MITEBEX_XmlSerializableDeserializable, MITEBEX_IAuthorization, ICloneable
    {
        #region Constants
        private const string _entityTagName = "entity";
        private const string _actionTagName = "action";
        #endregion

        #region Constructors

        public MITEBEX_Authorization()
        {
        }

        public MITEBEX_Authorization(string entity, MITEBEX_AuthorizationAction action)
        {
            // Entity has no setter, so this constructor and FromXmlNode are the only places that
            // set it.
            this._entity = entity;
            this.AuthorizationAction = action;
        }

        #endregion

        #region MITEBEX_IAuthorization

        private string _entity = string.Empty;

        public string Entity
        {
            get { return this._entity; }
        }

        /// <summary>
        /// A rule built with the parameterless constructor starts as Unspecified.
        /// </summary>
        public MITEBEX_AuthorizationAction AuthorizationAction { get; set; } = MITEBEX_AuthorizationAction.Unspecified;

        #endregion

        #region Serialization

        public override string XmlNodeTagName
        {
            get { return "authorization"; }
        }

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, this._entity, _entityTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            // The enum is written by name, for example "Deny", which is the form FromXmlNode
            // parses back.
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, this.AuthorizationAction.ToString(), _actionTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            this._entity = SerializationProcessor.FromParentXmlNode_String(nodo, _entityTagName, string.Empty);
            // A missing action element reads as "Unspecified"; text that is neither a member name
            // nor a number makes Enum.Parse throw ArgumentException.
            this.AuthorizationAction = (MITEBEX_AuthorizationAction)Enum.Parse(typeof(MITEBEX_AuthorizationAction),
                SerializationProcessor.FromParentXmlNode_String(nodo, _actionTagName, MITEBEX_AuthorizationAction.Unspecified.ToString()));
        }

        #endregion

        #region ICloneable

        public object Clone()
        {
            // Strings are immutable and the action is a value, so the copy shares nothing mutable
            // with the source.
            return new MITEBEX_Authorization(this._entity, this.AuthorizationAction);
        }

        #endregion
    }
}
