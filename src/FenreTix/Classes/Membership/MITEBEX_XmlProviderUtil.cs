/*
 * Helpers for an XML-backed membership provider running under ASP.NET: they make sure the config
 * folder exists, choose between a configured value and a default, and map virtual paths to
 * physical ones.
 */
using System;
using System.IO;
using System.Xml.Serialization;  
using System.Security.Cryptography;
using System.Web;

namespace FenreTix.Classes.Membership
{
    internal static class MITEBEX_XmlProviderUtil
    {        
        public static void EnsureDataFoler(){
            // Outside a web request there is no context to map the path with, so nothing is
            // created.
            if( HttpContext.Current is object ){ 
                string folderPath = HttpContext.Current.Server.MapPath( "~/public/config" );
            
                if ( !Directory.Exists( folderPath ) ) {
                    Directory.CreateDirectory( folderPath );
                }
            }
        }

        public static string GetConfigValue( string configValue, string defaultValue){
            // An empty or null configured value falls back to the default.
            if ( !String.IsNullOrEmpty( configValue ) ) {
                return configValue;
            }
    
            return defaultValue;
        }

        /// <summary>
        /// Needs an active HttpContext; this method does not check for null.
        /// </summary>
        public static string MapPath( string virtualPath ){
            return HttpContext.Current.Server.MapPath( virtualPath );
        }
    }
}
