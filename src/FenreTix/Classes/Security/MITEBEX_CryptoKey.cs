/*
 * A cryptographic key kept as an XML-serializable property bag; the second constructor passes safe
 * mode and a default value to the bag.
 */
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.MetaData;
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Security
{

    [ComVisible( true )]
    public class MITEBEX_CryptoKey : MITEBEX_XmlSerializablePropertyBag, MITEBEX_IValid {

        public MITEBEX_CryptoKey() {
             
        }

        public MITEBEX_CryptoKey( Boolean safeMode, String defaultValue) : base( safeMode, defaultValue ) {
             
        }        

        /// <summary>
        /// Reports true for every instance, whatever the bag contains.
        /// </summary>
        public Boolean IsValid {
            get { return true;  }
        }       
    }
}
