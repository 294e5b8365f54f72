#region using

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

#endregion

namespace Due.Sys
{
    /// <summary>
    /// Astrazione di fabbrica generalizzata
    /// </summary>
    /// <typeparam name="K">Tipo di dato per le chiavi possibili</typeparam>
    /// <typeparam name="T">Tipo di dato degli oggetti che devono essere creati con questa fabbrica</typeparam>
    [ComVisible(true)] 
    public abstract class Due_GenericAbstractFactory<K, T>
        : Due_BaseManager
        where T : class
    {
        /// <summary>
        /// Base for key-based factories. It keeps a list of supported types and a cache of created
        /// instances by key, and caching is on by default.
        /// </summary>
        public Due_GenericAbstractFactory()
        {
        }

        #region protected members

        private bool _usesCache = true;

        private List<Type> _supportedTypes = new List<Type>();

        /// <summary>
        /// A SortedDictionary, so values are enumerated in key order and a null key throws.
        /// </summary>
        private SortedDictionary<K, T> _instancesCache
            = new SortedDictionary<K, T>();

        #endregion

        #region public members

        public bool UsesCache
        {
            get { return _usesCache; }
            set { _usesCache = value; }
        }

        public List<Type> SupportedTypes { get { return _supportedTypes; } }

        /// <summary>
        /// The whole cache can be replaced, and both GetValues overloads expect it to be non-null.
        /// </summary>
        public SortedDictionary<K, T> InstancesCache { get { return _instancesCache; } set { _instancesCache = value; } }


        /// <summary>
        /// Restituisce i valori istanziati in questa fabbrica
        /// </summary>
        /// <returns></returns>
        public List<T> GetValues()
        {
            // Returns the cached values in key order. The result is an empty list when nothing is
            // cached, never null.
            var res = new List<T>();

            foreach (var couple in InstancesCache)
            {
                res.Add(couple.Value);
            }

            return res;
        }
        /// <summary>
        /// Ritorna la lista dei valori corrispondenti al predicate
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public List<T> GetValues(Predicate<KeyValuePair<K, T>> predicate)
        {
            var res = new List<T>();

            foreach (var couple in InstancesCache)
            {
                // The predicate sees both key and value. It is never called when the cache is
                // empty.
                if (predicate(couple))
                    res.Add(couple.Value);
            }

            return res;
        }

        #endregion



    }
}
