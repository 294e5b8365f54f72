using System;
using System.Xml;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Security;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// A store of XML items, each under a code, that can be read.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IReadOnlyDAL : MITEBEX_IXmlSerializableDeserializable, MITEBEX_IHasCodeString, MITEBEX_IHasCode<MITEBEX_ICode>,
        MITEBEX_IValid, MITEBEX_IHasParent<MITEBEX_IService>
    {
        event EventHandler<MITEBEX_DataSourceLoadingEventArgs> DataLoading;

        event EventHandler<MITEBEX_DataSourceLoadedEventArgs> DataLoaded;

        XmlNode LoadData(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity);

        MITEBEX_IAuthorizationManager AuthorizationManager { get; }

        /// <summary>
        /// The type of the codes this store accepts; GetNewCode builds one.
        /// </summary>
        Type CodeType { get; set; }

        MITEBEX_ICode GetNewCode(string codeValue);
    }
}
