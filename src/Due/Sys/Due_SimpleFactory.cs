#region using

using System;
using System.Reflection;
using Due.Events;
using Due.Utils;
using System.Runtime.InteropServices;

#endregion

namespace Due.Sys
{
    /// <summary>
    /// Fabbrica di oggetti concreti
    /// </summary>
    /// <typeparam name="T">Tipo di dato degli oggetti che devono essere fabbricati</typeparam>
    [ComVisible(true)] 
    public abstract class Due_SimpleFactory<T> : Due_AbstractFactory<T> where T:class
    {
        #region Delegate and events

        /// <summary>
        /// Called once for each newly constructed instance, before it is cached. Cache hits do not
        /// call it.
        /// </summary>
        public delegate void Due_ItemInitializationHandler(T itemInstance);

        public Due_ItemInitializationHandler InstanceAllocated;
        #endregion

        public Due_SimpleFactory()
        {
        }
        #region public methods

        /// <summary>
        /// Ritorna l'istanza della classe di questa fabbrica che corrisponde alla chiave di ricerca
        /// </summary>
        /// <param name="key">Chiave di ricerca</param>
        /// <returns>Istanza di classe</returns>
        /// <exception cref="ArgumentException">
        /// Viene generata se il parametro input ha valore null o vuoto
        /// </exception>
        public T GetItemInstanceByKey(String key)
        {
            // Uses the factory-wide UsesCache setting.
            return GetItemInstanceByKey(key, UsesCache);
        }

        /// <summary>
        /// Ritorna l'istanza della classe di questa fabbrica che corrisponde alla chiave di ricerca
        /// </summary>
        /// <param name="key">Chiave di ricerca</param>
        /// <param name="usesCache">Uso cache</param>
        /// <returns>Istanza di classe</returns>
        public T GetItemInstanceByKey(String key, bool usesCache)
        {
            // Keys are a type's FullName, such as "Namespace.Type". A null or empty key throws
            // before any lookup.
            if (!Due_StringUtils.HasContent(key)) throw new ArgumentException(String.Format("Cannot get a '{0}' given a null or empty key", typeof(T).FullName), "key");

            //we can use the cache
            if (usesCache && InstancesCache.ContainsKey(key)) return InstancesCache[key];

            //scan the supported types and create the instance corresponding to the key
            foreach (Type t in SupportedTypes)
            {
                // The match is an exact, case-sensitive comparison of FullName. If a type is
                // listed twice, the first entry wins.
                if (t.FullName != key) continue;

                // Only a public parameterless constructor qualifies. A matching type without one
                // throws instead of being skipped.
                ConstructorInfo defaultConstructor = t.GetConstructor(new Type[0]);
                if (defaultConstructor == null)
                {
                    throw new InvalidOperationException(String.Format("Unable to load the '{0}' with key '{1}'. Suitable constructor not found", typeof(T).FullName, key));
                }

                //create an instance of the class using the default constructor
                T item = (T)defaultConstructor.Invoke(new Object[] { });

                // The handler runs before caching, so an exception from it leaves the instance
                // uncached.
                OnNewInstanceCreated(item);

                //let's save it in the cache
                if(usesCache) InstancesCache[key] = item;
                return item;
            }

            // An unknown key yields null, not an exception.
            return null;
        }

        private void OnNewInstanceCreated(T item)
        {
            if (InstanceAllocated != null)
                InstanceAllocated(item);
        }

        /// <summary>
        /// Esegue il riempimento della cache con un'istanza per tipo.
        /// </summary>
        /// <param name="clearBeforeFill">
        /// Se è vero la cache viene prima ripulita e poi riempita (come per rebuild)
        /// </param>
        public void FillCache(bool clearBeforeFill)
        {
            // Without clearing, instances already cached are kept rather than recreated. UsesCache
            // stays true afterwards, which affects later lookups.
            if (clearBeforeFill)
                InstancesCache.Clear();
            UsesCache = true;

            foreach (var type in SupportedTypes)
            {
                GetItemInstanceByKey(type.FullName);
            }
        }
        #endregion
    }
}
