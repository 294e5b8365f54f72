using System;
using System.Collections.Generic;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Services;
using FenreTix.Classes.Security;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.SystemServices
{
    [ComVisible(true)]
    public static class MITEBEX_ServicesPool
    {
        /// <summary>
        /// This is process-wide static state with no locking.
        /// </summary>
        private static readonly SortedDictionary<string, MITEBEX_Service> _managers = new SortedDictionary<string, MITEBEX_Service>();

        public static void AddManager(string managerKey, MITEBEX_Service managerInstance)
        {
            if (MITEBEX_Utils.HasReadableContent(managerKey) == false)
            {
                throw new ArgumentException("Cannot add a manager instance given an invalid key", "managerKey");
            }

            if (managerInstance == null)
            {
                throw new ArgumentNullException("managerInstance", "Cannot add a null manager instance");
            }

            // Registering the same instance again under the same key is allowed and changes
            // nothing. Registering a different instance under a key that is already taken throws.
            if (MITEBEX_ServicesPool._managers.ContainsKey(managerKey))
            {
                MITEBEX_Service existingManager = MITEBEX_ServicesPool._managers[managerKey];
                if (existingManager != managerInstance)
                {
                    throw new ArgumentException(string.Format("Cannot add the  manager '{0}' with the key '{1}', since the manager '{2}' has already been mapped with the same key", managerInstance, managerKey, existingManager), "managerKey");
                }
            }

            MITEBEX_ServicesPool._managers[managerKey] = managerInstance;
        }

        /// <summary>
        /// Gets a service instance using the given key. If no service is registered with the given key, it raises an exception.
        /// </summary>
        /// <typeparam name="T">The expected type of the service.</typeparam>
        /// <param name="managerKey">Key for the mapped service.</param>
        public static T GetManager<T>(string managerKey) where T : MITEBEX_Service
        {
            if (MITEBEX_Utils.HasReadableContent(managerKey) == false)
            {
                throw new ArgumentException("Cannot get a manager instance given an invalid key", "managerKey");
            }

            // The cast throws InvalidCastException if the registered service is not of type T.
            return (T)MITEBEX_ServicesPool.GetManager(managerKey);
        }

        /// <summary>
        /// Gets a service instance using the given key. If no service is registered with the given key, it raises an exception.
        /// </summary>
        /// <param name="managerKey">Key for the mapped service.</param>
        public static MITEBEX_Service GetManager(string managerKey)
        {
            if (MITEBEX_Utils.HasReadableContent(managerKey) == false)
            {
                throw new ArgumentException("Cannot get a manager instance given an invalid key", "managerKey");
            }

            // The indexer throws KeyNotFoundException for a key that was never registered.
            return MITEBEX_ServicesPool._managers[managerKey];
        }
    }
}
