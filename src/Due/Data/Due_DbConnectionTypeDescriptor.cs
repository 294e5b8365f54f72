/*
 * Plain data holder with no logic: it pairs a connection type alias with its connection type
 * attribute, a description and an image URI.
 */
using Due.Sys;
using System.Runtime.InteropServices;

namespace Due.Data
{ 
    [ComVisible(true)] 
    public class Due_DbConnectionTypeDescriptor : Due_IHasDescription
    {
        public Due_DbConnectionTypeAliases ConnectionTypeAlias { get; set; }
        public Due_ConnectionTypeAttribute ConnectionTypeWrapper { get; set; }
        public string Description { get; set; }
        public string ImageUri { get; set; }
    }
}
