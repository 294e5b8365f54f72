/*
 * Wraps one ResourceManager over a single assembly's resources root, built once in the
 * constructor. Lookups and culture changes both go through Thread.CurrentThread.CurrentUICulture.
 * A culture set through any instance therefore applies to every locale manager on the same thread,
 * and to none on other threads. A missing manifest resource becomes a null or false result instead
 * of an exception.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using log4net;
using FenreTix.Classes.Reflection;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Globalization
{
    /// <summary>
    /// Reads the resources "&lt;AssemblyName&gt;.Resources" of one assembly (and of its satellite
    /// assemblies) for the current UI culture, which all locale managers share.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_LocaleManager : MITEBEX_ILocaleManager
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_LocaleManager));

        private readonly ResourceManager _resourceManager;

        public MITEBEX_LocaleManager(Assembly a)
        {
            // A manager never exists without a source assembly, and the warning in
            // GetLocalizedObject reads SourceAssembly.FullName.
            if (a == null)
                throw new MITEBEX_ArgumentNullException(812L, "a", "Cannot create a locale manager for a null assembly reference");
            SourceAssembly = a;
            _resourceManager = GetResourceManager(a);
        }

        private static ResourceManager GetResourceManager(Assembly a)
        {
            // The base name comes from MITEBEX_UtilsReflection.GetResourcesRoot, and each call
            // builds a new ResourceManager.
            return new ResourceManager(MITEBEX_UtilsReflection.GetResourcesRoot(a), a);
        }

        /// <summary>
        /// True when the assembly holds resources usable for the given culture (or a parent of it)
        /// </summary>
        public static bool CanUseAssembly(Assembly a, CultureInfo c)
        {
            if (a == null || c == null)
                return false;
            try
            {
                // With createIfNotExists and tryParents both true, a resource set found for a
                // parent culture also counts. For fr-CA, for example, resources for fr or the
                // neutral culture make this return true.
                return GetResourceManager(a).GetResourceSet(c, true, true) != null;
            }
            catch (MissingManifestResourceException)
            {
                return false;
            }
        }

        public Assembly SourceAssembly { get; private set; }

        public string CurrentCultureName
        {
            get { return Thread.CurrentThread.CurrentUICulture.Name; }
        }

        public string CurrentCultureNativeName
        {
            get { return Thread.CurrentThread.CurrentUICulture.NativeName; }
        }

        public object GetLocalizedObject(string id)
        {
            try
            {
                // GetObject returns null when a resource set is found but has no entry named id.
                // The catch covers the case where no resources exist for the culture or any of its
                // fallbacks.
                return _resourceManager.GetObject(id, Thread.CurrentThread.CurrentUICulture);
            }
            catch (MissingManifestResourceException ex)
            {
                _log.Warn("No resources in " + SourceAssembly.FullName + " for '" + id + "'", ex);
                return null;
            }
        }

        public bool SetCurrentCulture(CultureInfo c)
        {
            if (c == null)
                return false;
            // Only the calling thread's UI culture changes, and every locale manager on that
            // thread reads it.
            Thread.CurrentThread.CurrentUICulture = c;
            return true;
        }

        public bool SetCurrentCulture(string cultureName)
        {
            // Names that CheckCultureName rejects return false before CultureInfo.GetCultureInfo
            // is reached.
            if (!MITEBEX_CultureNamesList.CheckCultureName(cultureName))
                return false;
            return SetCurrentCulture(CultureInfo.GetCultureInfo(cultureName));
        }
    }
}
