/*
 * Describes the service being looked for, either by code value or by a type name. Match tests a
 * single service against that description.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Services
{
    /// <summary>
    /// Says which service is wanted; Match is the predicate MITEBEX_ServiceFinder walks the tree
    /// with.
    /// </summary>
    [ComVisible(true)]
    public sealed class MITEBEX_ServiceSubSystemIdentifierDescriptor
    {
        public string ServiceIdentifier { get; set; }

        public MITEBEX_ServiceSubSystemIdentifierType ServiceIdentifierType { get; set; }

        public bool Match(MITEBEX_IService service)
        {
            // A null service or a null identifier never matches, whatever the identifier type is.
            if (service == null || ServiceIdentifier == null) { return false; }
            switch (ServiceIdentifierType)
            {
                case MITEBEX_ServiceSubSystemIdentifierType.CodeValue:
                    // Matches by ordinal string equality, so "a" does not match "A".
                    return service.Code != null && service.Code.Value == ServiceIdentifier;
                case MITEBEX_ServiceSubSystemIdentifierType.AssignableClassAssemblyQualifiedName:
                    // The type name is resolved again on every call; with throwOnError set to
                    // false, an unresolvable name gives null and therefore no match.
                    Type t = Type.GetType(ServiceIdentifier, false);
                    // Also matches subclasses and implementations, not only the exact type.
                    return t != null && t.IsInstanceOfType(service);
                default:
                    return false;
            }
        }
    }
}
