using System.Runtime.InteropServices;

namespace FenreTix.Classes.Services
{
    /// <summary>
    /// How a <see cref="MITEBEX_ServiceSubSystemIdentifierDescriptor"/> matches a service.
    /// </summary>
    [ComVisible(true)]
    public enum MITEBEX_ServiceSubSystemIdentifierType
    {
        /// <summary>
        /// The service code value equals the identifier
        /// </summary>
        CodeValue,
        /// <summary>
        /// The service type is assignable to the type whose assembly qualified name is the identifier
        /// </summary>
        AssignableClassAssemblyQualifiedName
    }
}
