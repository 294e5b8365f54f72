/*
 * Configures a generic base list for plugin descriptors: items read from XML start as new default
 * descriptors, elements use the "plugin" tag, and the overrides answer no to duplicate and null
 * items and yes to reflection-based validity checks.
 */
using FenreTix.Classes.Xml;
using System.Xml;

namespace FenreTix.Classes.Plugins
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_PluginDescriptorsList : MITEBEX_XmlSerializableDeserializableList<MITEBEX_PluginDescriptor>
    {
        #region MITEBEX_XmlSerializableDeserializableList<MITEBEX_PluginDescriptor> Membri di

        /// <summary>
        /// The node argument is ignored, so every item starts as the same default descriptor,
        /// whatever the element holds.
        /// </summary>
        protected override MITEBEX_PluginDescriptor GetNewItemInstance(XmlNode n)
        {
            return new MITEBEX_PluginDescriptor();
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
            return "plugin";
        }
        #endregion
    }
}
