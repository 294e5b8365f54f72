using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DesignPatterns.Factory
{
    /// <summary>
    /// A factory of persistable products: key -> type -> instance, loaded from the factory's data source
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IAbstractFactory : MITEBEX_IGenericAbstractFactory<MITEBEX_IFactoryGeneratedObject>
    {
        MITEBEX_IDAL Source { get; }

        Type[] SupportedBasicTypes { get; }

        bool CanGenerateInstancesOfType(Type t);

        bool CanGenerateInstancesOfKey(MITEBEX_ICode key);

        MITEBEX_IFactoryGeneratedObject GetNewItemInstanceFromType(Type itemType, MITEBEX_IIdentityProfile identity);

        Type GetRequestedObjectTypeFromKey(MITEBEX_ICode key);
    }
}
