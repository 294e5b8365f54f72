/*
 * Event arguments that carry a timestamp, a string code, short and long descriptions, an XML
 * metadata container and a bag of extended properties. Every XML route, whether string, DOM, file,
 * runtime serialization through GetObjectData and the protected constructor, or IXmlSerializable,
 * ends in ToXmlNode/SerializeIntoXmlNode for output and FromXmlNode for input, so the child tag
 * names there define the format. Each constructor gives every member a non-null default before any
 * deserialization overwrites it. The Code setter, the code constructor and FromInstance copy a
 * code's value into a new MITEBEX_StringCode instead of keeping the caller's object.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using FenreTix.Classes.Codes;
using FenreTix.Classes.DesignPatterns.Adapter;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Events
{
    [Serializable]
    [ComVisible( true )]
    public class MITEBEX_Event : EventArgs, MITEBEX_IEvent {
        /// <summary>
        /// Placed between the parts that ToString joins.
        /// </summary>
        private const String _toStringSeparator      = " | ";

        /// <summary>
        /// Child element names shared by SerializeIntoXmlNode and FromXmlNode; changing one breaks
        /// reading XML written earlier, including payloads stored by GetObjectData.
        /// </summary>
        private const String _xmlMetaDataTagName         = "xmlMD";
        private const String _descriptionTagName         = "desc";
        private const String _dateTagName                = "date";
        private const String _shortDescriptionTagName    = "shDesc";
        private const String _extendedPropertiesTagName  = "extendedProperties";
        private const String _codeTagName                = "codeString";

        private MITEBEX_XmlSerializablePropertyBag _extendedProperties;
        protected MITEBEX_StringCode _code;

        /// <summary>
        /// Root element name that ToXmlNode passes to the processor.
        /// </summary>
        public String XmlNodeTagName => "event";

        /// <summary>
        /// Every serialization call in this class goes through this single shared processor
        /// instance.
        /// </summary>
        public MITEBEX_IXmlSerializerDeserializer SerializationProcessor => MITEBEX_XmlSerializerDeserializer.Instance;

        /// <summary>
        /// Set only by the constructors, FromXmlNode and FromInstance.
        /// </summary>
        [ParenthesizePropertyName( true )]
        [DisplayName( "Event date" )]
        [Description( "ActionDate and time of the event firing" )]
        [Category( "General" )]
        [MITEBEX_DataInterfaceField( MITEBEX_Direction.Output, MITEBEX_KeyType.DataField )]
        public DateTime ActionDate { get; private set; }

        /// <summary>
        /// Null is rejected with error code 124278; any other value is turned into a string through
        /// SafeCastToString and stored as a new string code.
        /// </summary>
        [MITEBEX_DataInterfaceField( MITEBEX_Direction.InputOutput, MITEBEX_KeyType.PrimaryKey )]
        public MITEBEX_ICode Code {
            get { return _code; }
            set {
                if( value is null ) {
                    throw new MITEBEX_ArgumentNullException( 124278L, nameof( value ), "Cannot set a null code" );
                }

                _code = new MITEBEX_StringCode( MITEBEX_Utils.SafeCastToString( value.Value ) );
            }
        }

        public MITEBEX_IXmlSerializableContainer MetaData { get; private set; }


        /// <summary>
        /// The default code is the current tick count as text, and the date comes from
        /// GetNewUniqueDateTime.
        /// </summary>
        public MITEBEX_Event() {
            _extendedProperties = new MITEBEX_XmlSerializablePropertyBag();
            _code               = new MITEBEX_StringCode( DateTime.Now.Ticks.ToString() );
            ShortDescription    = String.Empty;
            MetaData            = new MITEBEX_XmlSerializableContainer();
            ActionDate          = MITEBEX_Utils.GetNewUniqueDateTime();
            Description         = String.Empty;
        }

        /// <summary>
        /// A null code produces an empty-string code, replacing the tick-based default that this()
        /// set.
        /// </summary>
        public MITEBEX_Event(MITEBEX_ICode code) : this() {
            _code                = ( code is null ) ? new MITEBEX_StringCode( String.Empty ) 
                                                    : new MITEBEX_StringCode( code.Value );
        }

        /// <summary>
        /// Both texts pass through SafeCastToString before they are stored.
        /// </summary>
        public MITEBEX_Event( String shortDescription, String description ) : this() {    
            ShortDescription    = MITEBEX_Utils.SafeCastToString( shortDescription );
            Description         = MITEBEX_Utils.SafeCastToString( description );            
        }

        /// <summary>
        /// This constructor does not chain to this(), so it repeats the default setup, then reads
        /// the XML that GetObjectData stored under "xmlNodeString" and parses it as UTF-8; the key
        /// must match GetObjectData.
        /// </summary>
        protected MITEBEX_Event( SerializationInfo info, StreamingContext context ) {
            _extendedProperties = new MITEBEX_XmlSerializablePropertyBag();
            _code               = new MITEBEX_StringCode( DateTime.Now.Ticks.ToString() );
            ShortDescription    = String.Empty;
            MetaData            = new MITEBEX_XmlSerializableContainer();
            ActionDate          = MITEBEX_Utils.GetNewUniqueDateTime();
            Description         = String.Empty;
            string xml          = info.GetString("xmlNodeString");

            FromXmlString( xml, MITEBEX_EncodingXml.UTF8 );
        }

        /// <summary>
        /// The node is wrapped in a DOM, and its outer XML is re-encoded with the requested
        /// encoding.
        /// </summary>
        public String ToXmlString( MITEBEX_EncodingXml encoding ) {
            String outerXml = MITEBEX_UtilsXml.WrapNodeIntoDom( ToXmlNode() ).OuterXml;

            return MITEBEX_UtilsXml.GetEncodedXmlDom( outerXml, true, encoding );
        }

        public XmlDocument ToXmlDom() {
            return MITEBEX_UtilsXml.WrapNodeIntoDom( ToXmlNode() );
        }

        /// <summary>
        /// Builds a new document with this event serialized as its root. The returned element
        /// belongs to that document, which lets ToXmlFile save it through OwnerDocument.
        /// </summary>
        public virtual XmlNode ToXmlNode() {
            XmlDocument doc = new XmlDocument();

            SerializationProcessor.SerializeIntoXmlNode( doc,                                                    this,                        XmlNodeTagName,                    MITEBEX_TypeSerializationMode.DontSerialize );

            return doc.DocumentElement;
        }

        /// <summary>
        /// Children are written in this order: short description, description, date, code,
        /// metadata, extended properties; FromXmlNode reads the same tags.
        /// </summary>
        public virtual void SerializeIntoXmlNode( System.Xml.XmlNode parentNode ) {            
            SerializationProcessor.SerializeIntoXmlNode_String( parentNode, ShortDescription,            _shortDescriptionTagName,  MITEBEX_TypeSerializationMode.DontSerialize );
            SerializationProcessor.SerializeIntoXmlNode_String( parentNode, Description,                 _descriptionTagName,       MITEBEX_TypeSerializationMode.DontSerialize );
            SerializationProcessor.SerializeIntoXmlNode(        parentNode, ActionDate,                  _dateTagName,              MITEBEX_TypeSerializationMode.DontSerialize );
            SerializationProcessor.SerializeIntoXmlNode(        parentNode, _code,                       _codeTagName,              MITEBEX_TypeSerializationMode.DontSerialize );
            SerializationProcessor.SerializeIntoXmlNode(        parentNode, MetaData,                    _xmlMetaDataTagName,       MITEBEX_TypeSerializationMode.DontSerialize );
            SerializationProcessor.SerializeIntoXmlNode(        parentNode, _extendedProperties,         _extendedPropertiesTagName,MITEBEX_TypeSerializationMode.DontSerialize );    
        }

        public virtual void ToXmlFile( string nomeFile ) {
            ToXmlNode().OwnerDocument.Save( nomeFile );
        }

        /// <summary>
        /// Deserialization starts at the document's root element; a null DOM raises error code 818.
        /// </summary>
        public void FromXmlDom( XmlDocument dom ) {
            if( dom is null ) {
                throw new MITEBEX_ArgumentNullException( 818L, nameof( dom ), "Cannot deserialize from a null DOM" );                
            }

            FromXmlNode( dom.DocumentElement );
        }

        /// <summary>
        /// A null node raises error code 819. Each member is read from its own child tag, with the
        /// current value passed along; ShortDescription and ActionDate also pass String.Empty and
        /// DateTime.Now. MetaData and the extended-property bag are replaced by the objects the
        /// processor returns.
        /// </summary>
        public virtual void FromXmlNode( XmlNode nodo ) {
            if( nodo is null ) {
                throw new MITEBEX_ArgumentNullException( 819L, nameof( nodo ), "Unable to deserialize because the given xml node is null" );
            }

            ShortDescription    = SerializationProcessor.FromParentXmlNode<string>(       nodo, ShortDescription, _shortDescriptionTagName,                     String.Empty );
            Description         = SerializationProcessor.FromParentXmlNode<string>(       nodo, Description,      _descriptionTagName                                                );    
            ActionDate          = SerializationProcessor.FromParentXmlNode<DateTime>(     nodo, ActionDate,       _dateTagName,                                 DateTime.Now         );
            _code               = SerializationProcessor.FromParentXmlNode<MITEBEX_StringCode>(  nodo, _code,            _codeTagName                                                       );
            MetaData            = SerializationProcessor.FromParentXmlNode<MITEBEX_IXmlSerializableContainer>( nodo, MetaData,         _xmlMetaDataTagName                                                );  
            _extendedProperties = SerializationProcessor.FromParentXmlNode<MITEBEX_XmlSerializablePropertyBag>(   nodo, _extendedProperties, _extendedPropertiesTagName                                   );
        }   

        /// <summary>
        /// The string route and the file route both end in FromXmlNode on the parsed root element.
        /// </summary>
        public virtual void FromXmlString( string xml, MITEBEX_EncodingXml e ) {
            FromXmlNode( MITEBEX_UtilsXml.GetDocumentElement( xml, e ) );
        }

        public virtual void FromXmlFile( string nomeFile ) {
            FromXmlNode( MITEBEX_UtilsXml.GetDocumentElementFromFile( nomeFile ) );
        }           

        /// <summary>
        /// Parts in order: the date in universal sortable "u" format, the code in parentheses with
        /// a leading space, each description that has readable content, then the number of extended
        /// properties when there is at least one; GetCSV joins them with " | ".
        /// </summary>
        public override String ToString() {
            List<string> parts =new List<string>() { ActionDate.ToString("u") };

            if( Code is object ) {                
                parts.Add( ' ' + "(" + Code + ")" );
            }            

            if( MITEBEX_Utils.HasReadableContent( ShortDescription ) ) {
                parts.Add( ShortDescription );
            }

            if( MITEBEX_Utils.HasReadableContent( Description ) ) {
                parts.Add( Description );
            }
            
            if( _extendedProperties is object && _extendedProperties.Count > 0 ) {
                parts.Add( "Extended properties = " + _extendedProperties.Count );
            }

            return MITEBEX_Utils.GetCSV<string>( parts, _toStringSeparator );
        }

        /// <summary>
        /// Only a getter is exposed: FromXmlNode replaces the bag, and FromInstance reloads this
        /// event's existing bag.
        /// </summary>
        public MITEBEX_IXmlSerializablePropertyBag ExtendedProperties {
            get { return _extendedProperties; }
        }       

        [MITEBEX_DataInterfaceField( MITEBEX_Direction.InputOutput, MITEBEX_KeyType.DataField )]

        [ParenthesizePropertyName( true )]
        [Category( "General" )]
        [DisplayName( "Short Description" )]        
        [Description( "Event short description" )]
        public string ShortDescription { get; set; }

        [MITEBEX_DataInterfaceField( MITEBEX_Direction.InputOutput, MITEBEX_KeyType.DataField )]
        [DisplayName( "Description" )]
        [Description( "Event description" )]
        [Category( "General" )]
        [ParenthesizePropertyName( true )]
        public string Description { get; set; }

        /// <summary>
        /// obj and obj.Code are dereferenced directly, so neither may be null. The code is copied
        /// into a new string code, extended properties are loaded into this event's own bag through
        /// Initialize, and MetaData is taken as the same reference as the source's.
        /// </summary>
        public virtual void FromInstance( MITEBEX_IEvent obj ) {
            ActionDate          = obj.ActionDate;
            _code               = new MITEBEX_StringCode( obj.Code.Value );
            Description         = obj.Description;
            _extendedProperties.Initialize( obj.ExtendedProperties, null );
            ShortDescription    = obj.ShortDescription;
            MetaData            = obj.MetaData;           
        }

        #region Class implementing ISerializable
        /// <summary>
        /// The whole event is stored as an XML string under "xmlNodeString", the key the protected
        /// constructor reads back.
        /// </summary>
        public void GetObjectData( SerializationInfo info, StreamingContext context ) {           
            XmlNode node        = ToXmlNode();       
            string xml          = node.OuterXml;
            info.AddValue("xmlNodeString",xml );
        }
        #endregion

        #region Class implementing IXmlSerializable
        
        /// <summary>
        /// Returns null; no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema() {
            return default( XmlSchema );
        }

        /// <summary>
        /// ReadInnerXml takes the content of the current element and moves the reader past it; that
        /// content is then parsed as UTF-8.
        /// </summary>
        public void ReadXml( XmlReader reader ) {
            string xml = reader.ReadInnerXml();

            FromXmlString( xml, MITEBEX_EncodingXml.UTF8 );
        }

        /// <summary>
        /// Writes the complete node, including its own "event" element, into the writer.
        /// </summary>
        public void WriteXml( XmlWriter writer ) {
            XmlNode node        = ToXmlNode();              
            writer.WriteNode( node.CreateNavigator(), false );
        }
        #endregion
    }
}
