using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Membership
{
    /// <summary>
    /// Data holder for a user of an XML user store.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_XmlUser
    {
        public Guid UserKey = Guid.Empty;

        public string UserName = String.Empty;

        public string Email = String.Empty;
    }
}
