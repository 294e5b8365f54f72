using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;

namespace Due.Sys
{
    /// <summary>
    /// Pool of the managers of the application: the registered instance, else a new one (cached when the
    /// type is poolable) where the type has a public parameterless constructor, else null.
    /// </summary>
    [ComVisible(true)]
    public static class Due_ManagersPool
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_ManagersPool));
        private static readonly Dictionary<Type, object> _managers = new Dictionary<Type, object>();

        public static void AddManager<T>(T manager) where T : class
        {
            lock (_managers)
                _managers[typeof(T)] = manager;
        }

        public static T GetManager<T>() where T : class
        {
            return GetManager(typeof(T)) as T;
        }

        /// <summary>
        /// A registered manager implementing T, else an instance of the first concrete type of the loaded
        /// assemblies that implements T.
        /// </summary>
        public static T GetManagerByInterface<T>() where T : class
        {
            lock (_managers)
            {
                foreach (object manager in _managers.Values)
                    if (manager is T) return (T)manager;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                foreach (Type t in types)
                {
                    if (t == null || t.IsAbstract || t.IsInterface || !typeof(T).IsAssignableFrom(t)) continue;
                    T manager = GetManager(t) as T;
                    if (manager != null) return manager;
                }
            }
            return null;
        }

        private static object GetManager(Type type)
        {
            lock (_managers)
            {
                object manager;
                if (_managers.TryGetValue(type, out manager)) return manager;

                if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                {
                    _log.WarnFormat("No manager of type '{0}' registered and none can be created", type.FullName);
                    return null;
                }
                manager = Activator.CreateInstance(type);

                Due_ManagerPoolabilityAttribute poolability = (Due_ManagerPoolabilityAttribute)Attribute.GetCustomAttribute(type, typeof(Due_ManagerPoolabilityAttribute));
                if (poolability == null || poolability.IsPoolable)
                    _managers[type] = manager;
                return manager;
            }
        }
    }
}
