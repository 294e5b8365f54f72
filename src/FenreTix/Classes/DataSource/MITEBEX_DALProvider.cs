/*
 * Wraps a list of DAL objects as a named service that returns them by code and identity and
 * persists them as XML. Lookups go straight to the list, and the result is logged only when debug
 * logging is on. GetKeys copies each DAL's code string into an array sized by Count. Serialization
 * writes the list under a "dals" child element, and FromXmlNode reads it back from the same
 * element, so the two stay paired.
 */
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using FenreTix.Classes.DesignPatterns.Factory;
using log4net;
using System.Xml;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public class MITEBEX_DALProvider : MITEBEX_Service, MITEBEX_IDALProvider
    {
        private const string _dalsTagName = "dals";
        /// <summary>
        /// This field is not readonly because FromXmlNode swaps in a whole new list.
        /// </summary>
        private MITEBEX_DALList _dals;

        /// <summary>
        /// The logger is static, so every provider instance writes to the same logger.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_DALProvider));

        #region Construction & Destruction ------------

        public MITEBEX_DALProvider(MITEBEX_IService parent)
            : base(parent)
        {
            this._dals = new MITEBEX_DALList(this);
        }

        #endregion

        #region MITEBEX_IDALProvider implementation ------------
        
        /// <summary>
        /// Returns an instance of a DAL mapped with the given key
        /// </summary>
        public MITEBEX_IDAL GetItem(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            // A missing key comes back as null rather than an exception, so callers must check the
            // result. The IsDebugEnabled guard skips building the message strings when they would
            // be discarded.
            MITEBEX_IDAL retval = this._dals.GetItem(key, identity);
            if (_log.IsDebugEnabled)
            {
                if (retval == null)
                    _log.Debug("Cannot find " + typeof(MITEBEX_IDAL) + " with key '" + key + "'");
                else
                    _log.Debug("Found '" + retval + "' with key '" + key + "'");
            }

            return retval;
        }

        /// <summary>
        /// Adds an instance of a DAL 
        /// </summary>
        public void AddItem(MITEBEX_IDAL item)
        {
            this._dals.Add(item);
        }

        /// <summary>
        /// Returns the DALs count
        /// </summary>
        public int Count { get { return this._dals.Count; } }

        /// <summary>
        /// Returns an array containing the keys of mapped DALs
        /// </summary>
        public string[] GetKeys()
        {
            string[] retval = new string[this.Count];

            // Slots are filled in enumeration order, so keys come out in the list's own order. The
            // array length is taken from Count before the loop runs.
            int counter = 0;
            foreach (MITEBEX_IDAL dal in this._dals)
            {
                retval[counter] = dal.CodeString;
                counter++;
            }

            return retval;
        }


        #endregion

        #region Service Properties ------------

        /// <summary>
        /// Returns the name of the service
        /// </summary>
        public override string Name
        {
            get { return "Data Abstraction Layer Factory"; }
        }



        public override void FromXmlNode(XmlNode nodo)
        {
            base.FromXmlNode(nodo);
            // The deserialized list replaces the current one outright, so any DAL added through
            // AddItem before this call is dropped. The fresh list handed over is bound to this
            // provider.
            this._dals = this.SerializationProcessor.FromParentXmlNode_IXmlDeserializable<MITEBEX_DALList>(nodo, _dalsTagName, new MITEBEX_DALList(this));
        }

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            // The tag name is the same constant FromXmlNode reads, so a round trip finds the list
            // again.
            this.SerializationProcessor.SerializeIntoXmlNode_IXmlSerializable(parentNode, this._dals, _dalsTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        #endregion
    }
}
