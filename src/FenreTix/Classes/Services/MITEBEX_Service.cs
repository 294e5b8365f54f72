/*
 * Forms a node of a service tree. Each node has a fixed parent, a code, an identity and a data
 * source, plus a list of attached services. Initialize stores the identity and data source, then
 * fills the node from the data source's XML under the node's code. FindService hands the search to
 * MITEBEX_ServiceFinder, starting from this node. Only the code round-trips through XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using log4net;

namespace FenreTix.Classes.Services
{
    /// <summary>
    /// The node of the service tree: it keeps its parent, code, identity and data source, and the
    /// services attached to it. Initialize loads the node's XML from its data source under its
    /// code, when the data source holds it.
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_Service : MITEBEX_XmlSerializableDeserializable, MITEBEX_IService, MITEBEX_IImpersonated
    {
        /// <summary>
        /// One logger is shared by every service subclass; it is used only to trace loading.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_Service));

        private const string _codeTagName = "code";

        /// <summary>
        /// The parent is fixed at construction; only Creator can be reassigned later.
        /// </summary>
        private readonly MITEBEX_IService _parent;
        /// <summary>
        /// Holds the attached services in the order they were attached, with no duplicates
        /// according to Contains.
        /// </summary>
        private readonly List<MITEBEX_IService> _attachedServices = new List<MITEBEX_IService>();

        protected MITEBEX_Service(MITEBEX_IService parent)
        {
            _parent = parent;
        }

        #region properties

        public virtual string Name
        {
            get { return GetType().Name; }
        }

        public MITEBEX_IService Parent
        {
            get { return _parent; }
        }

        public MITEBEX_ICode Code { get; set; }

        public MITEBEX_IService Creator { get; set; }

        public MITEBEX_IIdentityProfile Identity { get; private set; }

        public MITEBEX_IDAL DataSource { get; private set; }

        #endregion

        #region tree

        public virtual void Initialize(MITEBEX_ICode code, MITEBEX_IDAL dataSource, MITEBEX_IIdentityProfile identity)
        {
            // A null code keeps the current Code, whether it was set earlier by the property or by
            // a previous load.
            if (code != null) { Code = code; }
            DataSource = dataSource;
            Identity = identity;

            // The check uses Code rather than the code argument, so a previously set Code still
            // triggers loading. Nothing is loaded if the data source or the code is null, or if
            // the data source reports no data.
            if (dataSource != null && Code != null && dataSource.CheckDataExistence(Code, identity))
            {
                _log.Debug("Loading " + Name + " from " + dataSource + " under '" + Code + "'");
                // LoadData's node goes through the overridable FromXmlNode, so subclasses fill
                // their own state here.
                FromXmlNode(dataSource.LoadData(Code, identity));
            }
        }

        /// <summary>
        /// Initializes with the data source already given.
        /// </summary>
        public void Initialize(MITEBEX_ICode code, MITEBEX_IIdentityProfile identity)
        {
            // Reuses the data source from the previous Initialize; before the first call that data
            // source is null, so nothing is loaded.
            Initialize(code, DataSource, identity);
        }

        public virtual void Attach(MITEBEX_IService service)
        {
            // Throws error code 5940 rather than storing a null service.
            if (service == null) { throw new MITEBEX_ArgumentNullException(5940L, "service", "Cannot attach a null service to " + this); }
            // Attaching the same service twice leaves a single entry.
            if (!_attachedServices.Contains(service)) { _attachedServices.Add(service); }
        }

        public virtual void Detach(MITEBEX_IService service)
        {
            // Removes the first match; a service that is not attached is silently ignored.
            _attachedServices.Remove(service);
        }

        public virtual void Detach(MITEBEX_ICode code)
        {
            if (code == null) { return; }
            // Removes every service whose code value equals the given one; services without a code
            // are always kept.
            _attachedServices.RemoveAll(s => s.Code != null && s.Code.Value == code.Value);
        }

        public IEnumerable<MITEBEX_IService> GetAttachedServices()
        {
            // This is a read-only view over the live list, so later calls to Attach or Detach show
            // through it.
            return new ReadOnlyCollection<MITEBEX_IService>(_attachedServices);
        }

        public T FindService<T>() where T : class
        {
            // A new finder is created on each call; the result is null when the found service is
            // not a T.
            return new MITEBEX_ServiceFinder().FindService(this, typeof(T)) as T;
        }

        public MITEBEX_IService FindService(string codeValue)
        {
            return new MITEBEX_ServiceFinder().FindService(this, codeValue);
        }

        #endregion

        #region xml

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            // Writes Code under a "code" element, after whatever the base class writes.
            SerializationProcessor.SerializeIntoXmlNode(parentNode, Code, _codeTagName);
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            if (nodo == null) { throw new MITEBEX_ArgumentNullException(5941L, "nodo", "Cannot deserialize " + this + " from a null node"); }
            // Reads the "code" child as a MITEBEX_StringCode, whatever code type was serialized.
            MITEBEX_ICode code = SerializationProcessor.FromParentXmlNode<MITEBEX_StringCode>(nodo, null, _codeTagName, null);
            // A missing code element leaves the current Code in place.
            if (code != null) { Code = code; }
        }

        #endregion

        public override string ToString()
        {
            return Name + "(" + Code + ")";
        }
    }
}
