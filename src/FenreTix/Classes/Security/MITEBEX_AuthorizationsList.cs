using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Ordered list of authorization rules: the position of a rule is its priority, the first one wins.
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_AuthorizationsList : MITEBEX_XmlSerializableDeserializableList<MITEBEX_IAuthorization>
    {
        /// <summary>
        /// Returns true if a rule exists for the given entity (exact, case-sensitive).
        /// </summary>
        public bool ContainsEntity(string entity)
        {
            return this[entity] != null;
        }

        /// <summary>
        /// Returns the rule of the given entity, or null if there's none.
        /// </summary>
        public MITEBEX_IAuthorization this[string entity]
        {
            get
            {
                foreach (MITEBEX_IAuthorization a in this)
                {
                    if (a.Entity == entity) return a;
                }
                return null;
            }
        }

        protected override MITEBEX_IAuthorization GetNewItemInstance(XmlNode n)
        {
            return new MITEBEX_Authorization();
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
            return false;
        }

        public override string GetInnerElementTagName()
        {
            return "authorization";
        }
    }
}
