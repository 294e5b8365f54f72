/*
 * Defines a descriptor that differs from an action descriptor only in the XML element name it is
 * written under. It comes with a property-grid converter that shows any action descriptor as its
 * ToString text while keeping it expandable.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Business
{
    [TypeConverter( typeof( MITEBEX_LastUpdateDescriptorConverter ) )]
    [Description( "The last modification date, author and environment information of an item" )]
    [ComVisible( true )]
    [Browsable( true )]
    public sealed class MITEBEX_LastUpdateDescriptor : MITEBEX_ActionDescriptor, MITEBEX_ILastUpdateDescriptor {

        public MITEBEX_LastUpdateDescriptor() {
        }

        /// <summary>
        /// A separate tag keeps last-update data apart from plain "actionDescriptor" elements in
        /// the XML.
        /// </summary>
        public override string XmlNodeTagName {
            get { return "lastUpdateDescriptor"; }
        }
    }

    internal class MITEBEX_LastUpdateDescriptorConverter : ExpandableObjectConverter {
        public override object ConvertTo( System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType ) {
            // Only string conversion of action descriptors is handled here; every other case goes
            // to ExpandableObjectConverter.
            if( ( destType == typeof( string ) ) && ( value is MITEBEX_ActionDescriptor ) ) {
                MITEBEX_ActionDescriptor lud = ( MITEBEX_ActionDescriptor )value;

                if( lud is object ) {
                    return lud.ToString();
                }
            }

            return base.ConvertTo( context, culture, value, destType );
        }

    }      
}
