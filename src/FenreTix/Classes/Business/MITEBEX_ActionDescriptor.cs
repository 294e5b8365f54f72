/*
 * Records when an action happened and who performed it, and writes both values to and reads them
 * from XML child elements through the inherited serialization processor. A new instance gets the
 * current local time and a null author unless both are given to the constructor.
 * SerializeIntoXmlNode and FromXmlNode use the same two tag names, so those names define the
 * stored format. HasKnownAuthor and ToString both treat an author without readable content as
 * unknown, and HasKnownAuthor also rejects the UNKNOWN_AUTHOR sentinel.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

using FenreTix_Platform.Properties;

using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Business
{
    [TypeConverter( typeof( MITEBEX_ActionDescriptorConverter ) )]
    [Description( "Action descriptor" )]
    [ComVisible( true )]
    [Browsable( true )]
    public class MITEBEX_ActionDescriptor : MITEBEX_XmlSerializableDeserializable, MITEBEX_IActionDescriptor, MITEBEX_IXmlSerializableDeserializable {
        /// <summary>
        /// Child element names used by both serialization and deserialization; renaming either one
        /// stops XML that was written earlier from being read back.
        /// </summary>
        protected const String _actionDateTagName = "actionDate";
        protected const String _authorCodeStringTagName = "actionAuthorCodeString";

        /// <summary>
        /// Sentinel author value, exposed through UnknownAuthorCodeString; an author equal to it
        /// does not count as known.
        /// </summary>
        public const string UNKNOWN_AUTHOR = "Unknow author";


        /// <summary>
        /// Leaves the author null, so HasKnownAuthor stays false until an author is set.
        /// </summary>
        public MITEBEX_ActionDescriptor() {
            _actionDate = DateTime.Now;
        }

        public MITEBEX_ActionDescriptor( DateTime actionDate, string authorCode ) {
            _actionDate = actionDate;
            _authorCodeString = authorCode;
        }

        [Browsable( false )]
        [Description( "The execution date of this action" )]
        [Category( "Features" )]
        public DateTime ActionDate {
            get {
                return _actionDate;
            }

            set {
                _actionDate = value;
            }
        }

        public bool HasKnownAuthor{
            get{
                // Both checks must pass: a null author gives false, and so does "Unknow author",
                // even though it has readable content.
                return ( MITEBEX_Utils.HasReadableContent( AuthorCodeString ) ) && ( AuthorCodeString != UnknownAuthorCodeString ) ;
            }
        }

        [Description( "The unknown author code string" )]
        [Category( "Features" )]
        [Browsable( false )]
        public string UnknownAuthorCodeString {
            get { return UNKNOWN_AUTHOR; }            
        }

        [Description( "The author that executed this action" )]
        [Category( "Features" )]
        [Browsable( false )]
        public string AuthorCodeString {
            get {
                return _authorCodeString;
            }

            set {
                _authorCodeString = value;
            }
        }

        public override String ToString() {
            // Without a readable author this returns the localized unknown-author resource;
            // otherwise it returns "author (date)", with the date formatted by
            // StringBuilder.Append using the current culture.
            if( !MITEBEX_Utils.HasReadableContent( _authorCodeString ) ) {
                return Resources.MITEBEX_ActionDescriptor_UnknownAuthor;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append( _authorCodeString );
            sb.Append( " (" );
            sb.Append( _actionDate );
            sb.Append( ")" );

            return sb.ToString();
        }


        /// <summary>
        /// The base class writes its content first, then the date and the author are added under
        /// their tag names.
        /// </summary>
        public override void SerializeIntoXmlNode( System.Xml.XmlNode parentNode ) {
            base.SerializeIntoXmlNode( parentNode );

            this.SerializationProcessor.SerializeIntoXmlNode( parentNode, _actionDate,                          _actionDateTagName,        MITEBEX_TypeSerializationMode.DontSerialize );

            // A null author is replaced with an empty string before writing, and the field itself
            // is changed, so the author element always gets a value.
            if( _authorCodeString is null ) {
                _authorCodeString = string.Empty;
            }

            this.SerializationProcessor.SerializeIntoXmlNode_String( parentNode, _authorCodeString,            _authorCodeStringTagName,  MITEBEX_TypeSerializationMode.DontSerialize );
        }

        public override void FromXmlNode( System.Xml.XmlNode nodo ) {
            if( nodo is null ) {
                throw new MITEBEX_ArgumentNullException( 1026L, nameof( nodo ), "Unable to deserialize because the given xml node is null" );
            }

            // The current field value is passed to the processor together with the tag name it
            // reads.
            this._actionDate = SerializationProcessor.FromParentXmlNode<System.DateTime>( nodo, _actionDate, _actionDateTagName );
            
            // Normalizing here means the value handed to the processor for the author is never
            // null.
            if( _authorCodeString is null ) {
                _authorCodeString = string.Empty;
            }    
            
            this._authorCodeString = SerializationProcessor.FromParentXmlNode<String>( nodo, _authorCodeString, _authorCodeStringTagName );
        }
        
        
        /// <summary>
        /// Element name for this descriptor; MITEBEX_LastUpdateDescriptor overrides it.
        /// </summary>
        public override string XmlNodeTagName {
            get { return "actionDescriptor"; }
        }

        protected DateTime _actionDate;
        protected string _authorCodeString;
    }
}
