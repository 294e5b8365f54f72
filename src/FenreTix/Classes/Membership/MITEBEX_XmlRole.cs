/*
 * Holds a role name, empty by default, and the list of user identifiers that belong to it.
 */
using System.Collections.Generic;

namespace FenreTix.Classes.Membership
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_XmlRole
    {
        public string Name = string.Empty;

        // userID(s)
        public List<string> Users = new List<string>();
    }
}
