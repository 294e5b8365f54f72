using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Services
{
    /// <summary>
    /// Identifies a service by code value or by type; <see cref="Match"/> serves as the predicate
    /// of <see cref="MITEBEX_ServiceFinder"/>.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ServiceSubSystemIdentifierDescriptor
    {
        private Type _lazyType;

        public string ServiceIdentifier { get; set; }

        public MITEBEX_ServiceSubSystemIdentifierType ServiceIdentifierType { get; set; }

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
                default:
                    return false;
            }
        }
    }
}
