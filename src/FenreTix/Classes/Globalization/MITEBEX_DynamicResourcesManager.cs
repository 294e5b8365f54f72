using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Drawing;
using System.Security.Principal;
using System.Runtime.InteropServices;

using log4net;

using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Services;
using FenreTix.Classes.Security;





namespace FenreTix.Classes.Globalization
{
  /// <summary>
  /// Search order follows the order locale managers were added; the application assembly's manager,
  /// when generated, always sits at index 0.
  /// </summary>
  [ComVisible(true)]
  public sealed class MITEBEX_DynamicResourcesManager : MITEBEX_Service, MITEBEX_IDynamicResourcesManager
  {
    /// <summary>
    /// A null assembly is rejected before anything is stored. When the flag is false no manager
    /// exists yet, so the culture properties need at least one added assembly before use.
    /// </summary>
    public MITEBEX_DynamicResourcesManager(MITEBEX_IService parent, Assembly appAssembly, bool generateLocaleManagerForApplicationAssembly) : base(parent)
    {
      if (appAssembly == null)
      {
        throw new MITEBEX_DynamicResourcesManagerException("Can't instanciate a Dynamic Resource Manager without a valid application assembly !");
      }
      applicationAssembly = appAssembly;

      if (generateLocaleManagerForApplicationAssembly)
      {
        _log.Info("MITEBEX_DynamicResourcesManager will use the assembly " + appAssembly.FullName);
        localeManagersCollection.Add(new MITEBEX_LocaleManager(appAssembly));
        localeManagerForApplicationAssemblyWasGenerated = true;
      }
    }


    /// <summary>
    /// Returns null on an empty collection; the culture properties and SetCurrentCulture
    /// dereference the result without a check.
    /// </summary>
    private MITEBEX_LocaleManager GetApplicationLocaleManager()
    {
      //Should be always the first
      if (localeManagersCollection.Count >= 1) return localeManagersCollection[0];
      return null;
    }


    #region MITEBEX_IDynamicResourcesManager Membri di


    /// <summary>
    /// This instance readonly flag will enable the cache entirely
    /// </summary>
    private readonly bool usesResourcesCache = true;
    /// <summary>
    /// This assembly reference will track down the source application assembly
    /// </summary>
    private readonly Assembly applicationAssembly;
    /// <summary>
    /// Only when this is true may a search skip index 0 as the application assembly's manager;
    /// otherwise index 0 belongs to an added resources assembly and is always searched.
    /// </summary>
    private readonly bool localeManagerForApplicationAssemblyWasGenerated;
    /// <summary>
    /// This collection of MITEBEX_LocaleManager instances will track down all the resources assembly to which will be forwarded all the resources provider requests
    /// </summary>
    private readonly List<MITEBEX_LocaleManager> localeManagersCollection = new List<MITEBEX_LocaleManager>();
    /// <summary>
    /// This collection of cached strings implements a quick access cache , in order to confer speed to the application
    /// </summary>
    private readonly SortedList<string, object> objectsCache = new SortedList<string, object>();


    public bool UsesResourcesCache
    {
      get { return GetUsesResourcesCache(); }
    }

    public SortedList<string, object> ObjectsCache
    {
      get { return GetObjectsCache(); }
    }

    public MITEBEX_ILocaleManager ApplicationLocaleManager
    {
      get { return GetApplicationLocaleManager(); }
    }

    public Assembly ApplicationAssemly
    {
      get { return applicationAssembly; }
    }

    public bool GetUsesResourcesCache()
    {
      return usesResourcesCache;
    }

    public SortedList<string, object> GetObjectsCache()
    {
      return objectsCache;
    }


    /// <summary>
    /// This function return a composed string based on the given resourceID and culture name. 
    /// This function is used by the resources cache engine
    /// </summary>
    /// <param name="resourceID"></param>
    /// <param name="cultureName"></param>
    /// <returns></returns>
    static string GetFullLocalizedIdForCachedItems(string resourceID, string cultureName)
    {
      // The culture prefix keeps one id cached separately per culture, e.g. "it-IT" and "Title"
      // give "it-IT_Title".
      return cultureName + "_" + resourceID;
    }


    /// <summary>
    /// A cache hit returns exactly one result and ignores both flags. Only stop-at-first searches
    /// fill the cache, so an exhaustive search can be served a single cached item.
    /// </summary>
    public MITEBEX_IDynamicResourcesManager_SearchResult[] GetLocalizedObject(string id, bool ignoreApplicationAssembly, bool stopAtFirstOccurrency)
    {
      #region Check for cached items
      if (UsesResourcesCache)
      {
        // The key uses the culture of the application locale manager at call time, so changing
        // culture misses old entries instead of returning stale text.
        string fullCachedID = GetFullLocalizedIdForCachedItems(id, CurrentCultureName);
        _log.Info("Searching for cached resource '" + fullCachedID + "'... [ignoreApplicationAssembly=" + ignoreApplicationAssembly + ",stopAtFirstOccurrency=" + stopAtFirstOccurrency + "]");
        if (objectsCache.ContainsKey(fullCachedID))
        {
          _log.Info("Found cached resource '" + fullCachedID);
          MITEBEX_IDynamicResourcesManager_SearchResult[] thisResultSet = new MITEBEX_IDynamicResourcesManager_SearchResult[1];
          thisResultSet[0] = new MITEBEX_DynamicResourcesManager_SearchResult(objectsCache[fullCachedID], null);
          return thisResultSet;
        }
      }
      #endregion

      _log.Info("Searching for resource '" + id + "'... [ignoreApplicationAssembly=" + ignoreApplicationAssembly + ",stopAtFirstOccurrency=" + stopAtFirstOccurrency + "]");
      // This collection will hold all the localized items found crawling all the locale managers
      var searchResultCollection = new List<MITEBEX_DynamicResourcesManager_SearchResult>();

      // Here we cycle into the localemanagers collection and try analyzing the interested resources assemblies

      int k = (ignoreApplicationAssembly && localeManagerForApplicationAssemblyWasGenerated) ? 1 : 0;

      for (; k < localeManagersCollection.Count; k++)
      {
        MITEBEX_ILocaleManager lm = localeManagersCollection[k];
        object o = lm.GetLocalizedObject(id);
        // Here we have a positive search
        // The collection will hold the new resultset
        if (o != null)
        {
          searchResultCollection.Add(new MITEBEX_DynamicResourcesManager_SearchResult(o, null));

          // Do we have to stop the assemblies crawling at first occurrency, i.e. a positive search with at least one resource found ?
          if (stopAtFirstOccurrency)
          {
            if (!UsesResourcesCache)
            {
              // No caching at all, exit
              break;
            }
            else
            {
              // Add a cached string
              try
              {
                // Add throws on a duplicate key; the catch only logs it and still ends the crawl
                // with the result already collected.
                objectsCache.Add(GetFullLocalizedIdForCachedItems(id, CurrentCultureName), o);
                // Resource has been cached, stop the cycle
                _log.Info("Cached resource '" + id);
                break;
              }
              catch (System.Exception ex)
              {
                // Unable to cache the resource, log it and stop the cycle
                _log.Error("GetLocalizedObject", ex);
                break;
              }
            }
          }
        }
      }


      _log.Info("Found " + searchResultCollection.Count + " resources in " + localeManagersCollection.Count + " locale managers with id='" + id + "'");
      // Each found object becomes one element; when nothing is found the array is empty rather
      // than null.
      MITEBEX_IDynamicResourcesManager_SearchResult[] resultSet = new MITEBEX_DynamicResourcesManager_SearchResult[searchResultCollection.Count];
      // Now we have to copy the previously collected search reeults into our fixed length array
      for (int k2 = 0; k2 < resultSet.Length; k2++) resultSet[k2] = searchResultCollection[k2];
      return resultSet;
    }



    public bool IsAssemblyCached(Assembly a)
    {
      if (a == null) return false;
      return IsAssemblyCached(a.GetName());
    }

    /// <summary>
    /// Matching is by full assembly name, so two loads of the same name and version count as one.
    /// Any failure while comparing is logged and reported as not cached.
    /// </summary>
    public bool IsAssemblyCached(AssemblyName an)
    {
      if (an == null) return false;
      string fullName = an.FullName;

      try
      {
        for (int k = 0; k < localeManagersCollection.Count; k++)
        {
          MITEBEX_ILocaleManager lMgr = localeManagersCollection[k];
          if (lMgr.SourceAssembly.FullName == fullName) return true;
        }

        return false;
      }
      catch (System.Exception ex)
      {
        _log.Error("IsAssemblyCached(AssemblyName an) executed on " + an.FullName, ex);
        return false;
      }
    }

    /// <summary>
    /// This method is an high level check and is used by internal object (e.g. when trying to cache new assemblies) in order
    /// to find out if they can use a given assembly to extract localized resources
    /// </summary>
    /// <param name="asm"></param>
    /// <returns></returns>
    public bool CanUseAssembly(Assembly asm)
    {
      // Throws if no locale manager exists yet, because CurrentCultureName dereferences the
      // application locale manager.
      CultureInfo cultureInfo = new CultureInfo(CurrentCultureName);
      return MITEBEX_LocaleManager.CanUseAssembly(asm, cultureInfo);
    }

    /// <summary>
    /// This function will try to add a new resources reference assembly. The reference assembly must be dynamically linked isnide the application
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public AddResourcesAssemblyResult AddResourcesAssembly(Assembly a)
    {
      AddResourcesAssemblyResult result = default(AddResourcesAssemblyResult);
      // The null check stays outside the try so that callers receive the argument exception itself
      // instead of the wrapped one.
      if (a == null) throw new MITEBEX_ArgumentNullException(811L, "a", "Cant' process a null assembly reference !");
      try
      {
        // If already cached, exit
        if (IsAssemblyCached(a))
        {
          _log.Info("Assembly " + a.FullName + " already cached. Procedure will exit successfully");
          return AddResourcesAssemblyResult.AlreadyCached;
        }
        _log.Info("Analyzing candidate assembly " + a.FullName + " for suitable resources");
        if (CanUseAssembly(a) == false)
        {
          string msg = "Unable to use the given assembly " + a.FullName + ", cause it doesn't contain suitable resources";
          _log.Info(msg);
          // This rejection is caught below and rethrown wrapped, so callers get an exception, not
          // a result value, for unusable assemblies.
          throw new MITEBEX_DynamicResourcesManagerException(msg);
        }
        _log.Info("Candidate assembly " + a.FullName + " has been accepted for suitable resources");
        _log.Info("Allocating locale manager for assembly " + a.FullName + "...");
        MITEBEX_LocaleManager newManager = new MITEBEX_LocaleManager(a);
        _log.Info("Caching locale manager for assembly " + a.FullName + "...");
        // Added after the managers already present, so its resources are found only when earlier
        // managers lack the id.
        localeManagersCollection.Add(newManager);
        OnLocaleManagerCached(new MITEBEX_DynamicResourcesManagerEventArgs(newManager));
        _log.Info("The assembly " + a.FullName + " has been cached");
        result = AddResourcesAssemblyResult.NewlyCached;
      }
      catch (System.Exception ex1)
      {
        throw new MITEBEX_DynamicResourcesManagerException("Unexpected error while trying to cache the assembly " + a, ex1);
      }
      return result;
    }


    public string CurrentCultureNativeName
    {
      get { return GetApplicationLocaleManager().CurrentCultureNativeName; }
    }

    public Assembly SourceAssembly
    {
      get { return GetApplicationLocaleManager().SourceAssembly; }
    }

    public string CurrentCultureName
    {
      get { return GetApplicationLocaleManager().CurrentCultureName; }
    }

    public Icon GetLocalizedIcon(string id, Icon def)
    {
      Icon icon;
      try
      {
        // A found object of another type makes the cast throw; that is logged and null is
        // returned, not the default.
        icon = (Icon)GetLocalizedObject(id, def);
      }
      catch (System.Exception ex)
      {
        _log.Error("GetLocalizedIcon, error processing the search result collection", ex);
        icon = null;
      }
      return icon;
    }

    public Icon GetLocalizedIcon(string id)
    {
      return GetLocalizedIcon(id, null);
    }

    public Image GetLocalizedImage(string id, Image def)
    {
      Image image;
      try
      {
        image = (Image)GetLocalizedObject(id, def);
      }
      catch (System.Exception ex)
      {
        _log.Error("GetLocalizedImage, error processing the search result collection", ex);
        image = null;
      }
      return image;
    }

    public Image GetLocalizedImage(string id)
    {
      return GetLocalizedImage(id, null);
    }

    public object GetLocalizedObject(string id, object def)
    {
      object o;
      // Searches all managers including the application one and stops at the first hit, which also
      // fills the cache.
      MITEBEX_IDynamicResourcesManager_SearchResult[] queryResults = GetLocalizedObject(id, false, true);
      try
      {
        // When nothing is found the caller's default is returned; default values are never cached.
        if (queryResults.Length > 0) o = queryResults[0].ResourceObject;
        else
          o = def;
        return o;
      }
      catch (System.Exception ex)
      {
        _log.Error("GetLocalizedObject, error processing the search result collection", ex);
        o = null;
      }
      return o;
    }

    public object GetLocalizedObject(string id)
    {
      return GetLocalizedObject(id, null);
    }

    public string GetLocalizedString(string id, string def)
    {
      string s;
      try
      {
        s = (string)GetLocalizedObject(id, def);
      }
      catch (System.Exception ex)
      {
        _log.Error("GetLocalizedString, error processing the search result collection", ex);
        s = null;
      }
      return s;
    }

    public string GetLocalizedString(string id)
    {
      return GetLocalizedString(id, null);
    }

    public bool SetCurrentCulture(CultureInfo c)
    {
      return GetApplicationLocaleManager().SetCurrentCulture(c);
    }

    public bool SetCurrentCulture(string cultureName)
    {
      return GetApplicationLocaleManager().SetCurrentCulture(cultureName);
    }


    public override string Name
    {
      get { return "Dynamic resources manager"; }
    }


    public event MITEBEX_DynamicResourcesManagerEventHandler LocaleManagerCached;
    public void OnLocaleManagerCached(MITEBEX_DynamicResourcesManagerEventArgs e)
    {
      // The handler is read twice, so one removed between the check and the call can cause a null
      // invocation.
      if (LocaleManagerCached != null)
        LocaleManagerCached(this, e);
    }

    #endregion
    #region Log4Net engine
    static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_DynamicResourcesManager));
    #endregion
  }
}
