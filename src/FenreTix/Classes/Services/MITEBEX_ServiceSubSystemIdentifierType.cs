using System.Runtime.InteropServices;

namespace FenreTix.Classes.Services
{
    [ComVisible(true)]
    public enum MITEBEX_ServiceSubSystemIdentifierType
    {
        /// <summary>
        /// The identifier is the value of the service code.
        /// </summary>
        CodeValue,

        /// <summary>
        /// The identifier is the assembly qualified name of a type the service is assignable to.
        /// </summary>
        AssignableClassAssemblyQualifiedName
    }
}
