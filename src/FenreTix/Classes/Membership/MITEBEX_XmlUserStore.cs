/*
 * Keeps one user store per file name in a process-wide registry and offers lookups of its user
 * list by email, key or user name. Callers obtain instances only through GetStore, since the
 * constructor is private, so every request for the same file name yields the same object.
 */
using System;
using System.Collections.Generic;
using FenreTix.Classes.Xml;
using System.Security.Cryptography;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Membership
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_XmlUserStore : MITEBEX_XmlPersistable<List<MITEBEX_XmlUser>>
    {
        /// <summary>
        /// Created on the first GetStore call under _storesLock. Keys use the default string
        /// comparer, so file names differing only in case map to separate stores.
        /// </summary>
        private static Dictionary<string, MITEBEX_XmlUserStore> _RegisteredStores;
        private static readonly object _storesLock = new object();

        public static MITEBEX_XmlUserStore GetStore(string fileName)
        {
            lock (_storesLock)
            {
                if (_RegisteredStores == null)
                    _RegisteredStores = new Dictionary<string, MITEBEX_XmlUserStore>();

                lock (_RegisteredStores)
                {
                    if (!_RegisteredStores.ContainsKey(fileName))
                        _RegisteredStores.Add(fileName, new MITEBEX_XmlUserStore(fileName));

                    return _RegisteredStores[fileName];
                }
            }
        }

        private MITEBEX_XmlUserStore(string fileName)
            : base(fileName)
        {
        }

        public List<MITEBEX_XmlUser> Users
        {
            get
            {
                return this.Value;
            }
        }

        /// <summary>
        /// List.Find returns the first user whose Email equals the argument by ordinal,
        /// case-sensitive comparison, or null when none does.
        /// </summary>
        public MITEBEX_XmlUser GetUserByEmail(string email)
        {
            return this.Users.Find(delegate(MITEBEX_XmlUser user)
            {
                return String.Equals(email, user.Email);
            }
            );
        }

        public MITEBEX_XmlUser GetUserByKey(Guid key)
        {
            return this.Users.Find(delegate(MITEBEX_XmlUser user)
            {
                return user.UserKey.CompareTo(key) == 0;
            }
            );
        }

        public MITEBEX_XmlUser GetUserByName(string name)
        {
            return this.Users.Find(delegate(MITEBEX_XmlUser user)
            {
                return String.Equals(name, user.UserName);
            }
            );
        }
    }
}
