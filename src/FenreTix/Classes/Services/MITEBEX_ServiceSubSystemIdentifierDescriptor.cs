using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Services
{
    /// <summary>
<<<<<<< HEAD
    /// Identifies a service by code value or by type; <see cref="Match"/> serves as the predicate
    /// of <see cref="MITEBEX_ServiceFinder"/>.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ServiceSubSystemIdentifierDescriptor
    {
        private Type _lazyType;

=======
    /// Says which service is wanted; Match is the predicate MITEBEX_ServiceFinder walks the tree
    /// with.
    /// </summary>
    [ComVisible(true)]
    public sealed class MITEBEX_ServiceSubSystemIdentifierDescriptor
    {
>>>>>>> i7
        public string ServiceIdentifier { get; set; }

        public MITEBEX_ServiceSubSystemIdentifierType ServiceIdentifierType { get; set; }

<<<<<<< HEAD
        public bool Match(MITEBEX_IService s)
        {
            if (s == null || ServiceIdentifier == null)
                return false;

            switch (ServiceIdentifierType)
            {
                case MITEBEX_ServiceSubSystemIdentifierType.CodeValue:
                    return s.Code != null && s.Code.Value == ServiceIdentifier;
                case MITEBEX_ServiceSubSystemIdentifierType.AssignableClassAssemblyQualifiedName:
                    if (_lazyType == null || _lazyType.AssemblyQualifiedName != ServiceIdentifier)
                        _lazyType = Type.GetType(ServiceIdentifier, false);
                    return _lazyType != null && _lazyType.IsInstanceOfType(s);
=======
        public bool Match(MITEBEX_IService service)
        {
            if (service == null || ServiceIdentifier == null) { return false; }
            switch (ServiceIdentifierType)
            {
                case MITEBEX_ServiceSubSystemIdentifierType.CodeValue:
                    return service.Code != null && service.Code.Value == ServiceIdentifier;
                case MITEBEX_ServiceSubSystemIdentifierType.AssignableClassAssemblyQualifiedName:
                    Type t = Type.GetType(ServiceIdentifier, false);
                    return t != null && t.IsInstanceOfType(service);
>>>>>>> i7
                default:
                    return false;
            }
        }
    }
}
