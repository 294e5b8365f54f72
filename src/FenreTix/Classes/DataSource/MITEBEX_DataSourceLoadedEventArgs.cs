/*
 * Carries the XML a load returned, together with the key and identity held by the base class, to
 * handlers of the DataLoaded event; the constructor sets the data once.
 */
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.Codes;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public sealed class MITEBEX_DataSourceLoadedEventArgs : MITEBEX_ImpersonatedCodeEventArgs
    {
        public MITEBEX_DataSourceLoadedEventArgs(XmlNode data, MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
            : base(key, identity)
        {
            Data = data;
        }

        public XmlNode Data { get; private set; }
    }
}
