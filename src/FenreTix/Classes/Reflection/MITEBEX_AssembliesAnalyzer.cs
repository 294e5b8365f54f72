using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.Reflection
{
    /// <summary>
    /// Service that lists the types of a namespace in an assembly, optionally together with the
    /// assemblies it references.
    /// </summary>
    [ComVisible(true)]
    public abstract class MITEBEX_AssembliesAnalyzer : MITEBEX_Service
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_AssembliesAnalyzer));

        protected MITEBEX_AssembliesAnalyzer(MITEBEX_IService parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Restituisce i Type dell'assembly che appartengono al namespace indicato
        /// </summary>
        public Type[] GetTypesFromAssembly(Assembly asm, string ns)
        {
            List<Type> found = new List<Type>();
            if (asm == null)
                return found.ToArray();

            Type[] allTypes;
            try
            {
                allTypes = asm.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                _log.Warn("Some types of " + asm.FullName + " cannot be loaded", ex);
                allTypes = ex.Types;
            }

            foreach (Type t in allTypes)
            {
                if (t != null && t.Namespace == ns)
                    found.Add(t);
            }
            return found.ToArray();
        }

        /// <summary>
        /// Restituisce i Type del namespace indicato presenti nell'assembly e negli assembly da esso referenziati
        /// </summary>
        public Type[] GetTypesFromAssemblyAndItsReferenced(Assembly asm, string ns)
        {
            List<Type> found = new List<Type>(GetTypesFromAssembly(asm, ns));
            if (asm == null)
                return found.ToArray();

            foreach (AssemblyName an in asm.GetReferencedAssemblies())
            {
                try
                {
                    found.AddRange(GetTypesFromAssembly(Assembly.Load(an), ns));
                }
                catch (Exception ex)
                {
                    _log.Warn("Unable to load the referenced assembly " + an.FullName, ex);
                }
            }
            return found.ToArray();
        }
    }
}
