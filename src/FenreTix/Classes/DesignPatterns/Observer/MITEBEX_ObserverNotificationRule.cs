/*
 * Pairs a source target with a destination target and a filter and keeps the pairing as XML.
 * Serialization writes each target only as its code value and the filter as a nested element;
 * FromXmlNode rebuilds new target objects around string codes made from those values, so a rule
 * read back holds fresh targets rather than the originals. Both constructors put an empty filter
 * in place of a missing one, and FromXmlNode passes one as the default when no filter element is
 * read.
 */
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Codes;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.DesignPatterns.Observer
{
    /// <summary>
    /// Maps the notifications of a source target that match a filter to the destination target
    /// to notify
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ObserverNotificationRule : MITEBEX_XmlSerializableDeserializable
    {
        /// <summary>
        /// These element names tie SerializeIntoXmlNode to FromXmlNode; changing one means XML
        /// written with the old name no longer reads back into the same field.
        /// </summary>
        private const string _sourceTargetTagName = "sourceTarget";
        private const string _destinationTargetTagName = "destinationTarget";
        private const string _filterTagName = "filter";

        /// <summary>
        /// Leaves both targets null; SerializeIntoXmlNode copes with that because TargetCodeValue
        /// turns a null target into an empty string.
        /// </summary>
        public MITEBEX_ObserverNotificationRule()
        {
            Filter = new MITEBEX_ObserverNotificationFilter();
        }

        public MITEBEX_ObserverNotificationRule(MITEBEX_IObserverNotificationTarget sourceTarget, MITEBEX_IObserverNotificationTarget destinationTarget, MITEBEX_ObserverNotificationFilter filter)
        {
            SourceTarget = sourceTarget;
            DestinationTarget = destinationTarget;
            Filter = filter ?? new MITEBEX_ObserverNotificationFilter();
        }

        [MITEBEX_DataInterfaceField(MITEBEX_Direction.Output, MITEBEX_KeyType.DataField)]
        public MITEBEX_IObserverNotificationTarget SourceTarget { get; set; }

        [MITEBEX_DataInterfaceField(MITEBEX_Direction.Output, MITEBEX_KeyType.DataField)]
        public MITEBEX_IObserverNotificationTarget DestinationTarget { get; set; }

        [MITEBEX_DataInterfaceField(MITEBEX_Direction.Output, MITEBEX_KeyType.DataField)]
        public MITEBEX_ObserverNotificationFilter Filter { get; set; }

        public override string XmlNodeTagName
        {
            get { return "notificationRule"; }
        }

        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);
            // Only the code value of each target is written, so any other state of a target is
            // lost in a round trip through XML.
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, TargetCodeValue(SourceTarget), _sourceTargetTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            SerializationProcessor.SerializeIntoXmlNode_String(parentNode, TargetCodeValue(DestinationTarget), _destinationTargetTagName, MITEBEX_TypeSerializationMode.DontSerialize);
            // The filter writes itself as a nested element under the filter tag instead of being
            // flattened into a string.
            SerializationProcessor.SerializeIntoXmlNode_IXmlSerializable(parentNode, Filter, _filterTagName, MITEBEX_TypeSerializationMode.DontSerialize);
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            if (nodo == null)
            {
                throw new MITEBEX_ArgumentNullException(927, "nodo", "Unable to deserialize the Notification Rule because the given xml node is null");
            }
            // Each target is rebuilt as a new MITEBEX_ObserverNotificationTarget around a
            // MITEBEX_StringCode, whatever code type it had before; a missing element gives a
            // target with an empty-string code, not a null target.
            SourceTarget = new MITEBEX_ObserverNotificationTarget(new MITEBEX_StringCode(SerializationProcessor.FromParentXmlNode_String(nodo, _sourceTargetTagName, string.Empty)));
            DestinationTarget = new MITEBEX_ObserverNotificationTarget(new MITEBEX_StringCode(SerializationProcessor.FromParentXmlNode_String(nodo, _destinationTargetTagName, string.Empty)));
            Filter = SerializationProcessor.FromParentXmlNode_IXmlDeserializable<MITEBEX_ObserverNotificationFilter>(nodo, _filterTagName, new MITEBEX_ObserverNotificationFilter());
        }

        /// <summary>
        /// Example: a target whose Code value is "mail" gives "mail"; a null target and a target
        /// with a null Code both give string.Empty, so serializing a rule with unset targets does
        /// not throw.
        /// </summary>
        private static string TargetCodeValue(MITEBEX_IObserverNotificationTarget target)
        {
            return (target == null || target.Code == null) ? string.Empty : target.Code.Value;
        }

        public override string ToString()
        {
            // A null target or filter shows as nothing between the quotes, since string
            // concatenation treats null as empty.
            return "Notify '" + DestinationTarget + "' of '" + SourceTarget + "' matching '" + Filter + "'";
        }
    }
}
