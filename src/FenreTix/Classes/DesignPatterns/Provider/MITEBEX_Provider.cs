using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils;
using log4net;
using FenreTix.Classes.DesignPatterns.Factory;
using FenreTix.Classes.DesignPatterns.Observer;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Reflection;
using FenreTix.Classes.DataSource;
using System.Xml;
using FenreTix.Classes.Security;
namespace FenreTix.Classes.DesignPatterns.Provider
{   
    /// <summary>
    /// The framework provider
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_Provider: MITEBEX_IProvider, MITEBEX_ISimpleProvider<MITEBEX_IItemHandler>, MITEBEX_IGenericAbstractFactory<MITEBEX_IItemHandler>, MITEBEX_IObserverNotificationGenerator
    {                        
        /// <summary>
        /// The state of items provided by this provider
        /// NOTE: this behaviour can be overriden, see the
        /// methods with "MITEBEX_CacheBehaviour" in the
        /// function parameters 
        /// </summary>
        public MITEBEX_CacheBehaviour DefaultNewlyLoadedItemBehaviour
        {
            get { return _defaultNewlyLoadedItemBehaviour; }
            set { _defaultNewlyLoadedItemBehaviour = value; }
        }

        /// <summary>
        /// The default evaluator that will be used when a provider
        /// create a new itemHandler.
        /// </summary>
        public MITEBEX_IItemHandlerEvaluator DefaultItemEvaluator
        {           
            get { return _defaultItemEvaluator; }
            set { _defaultItemEvaluator = value; }
        }

        /// <summary>
        /// Notification property
        /// </summary>
        public event MITEBEX_ObserverNotificationEventHandler Notification;

        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_Provider));

        private readonly IList<MITEBEX_IAbstractFactory> _factories = new List<MITEBEX_IAbstractFactory>();        
        
        /// <summary>
        /// The cached items
        /// </summary>
        SortedList<MITEBEX_ICode, MITEBEX_IItemHandler> _cache = new SortedList<MITEBEX_ICode, MITEBEX_IItemHandler>();
       
        /// <summary>
        /// The default cache behaviour for loaded items
        /// </summary>
        private MITEBEX_CacheBehaviour _defaultNewlyLoadedItemBehaviour;

        /// <summary>
        /// The default evaluator for loaded items
        /// </summary>
        private MITEBEX_IItemHandlerEvaluator _defaultItemEvaluator = new MITEBEX_ItemHandlerEvaluator();

        #region Constructor

        /// <summary>
        /// Construct the provider
        /// </summary>
        public MITEBEX_Provider()
        {
        }

        /// <summary>
        /// Construct the provider with a factory
        /// </summary>
        /// <param name="f">a factory</param> 
        public MITEBEX_Provider(MITEBEX_IAbstractFactory f)
        {
            // Only the single-factory constructor rejects a null factory. The list constructor
            // adds each element as given, keeping its order.
            if (f == null)
            { 
                throw new MITEBEX_ArgumentNullException(912L, "f", "Cannot add a null factory to this provider !");              
            }
            _factories.Add(f);
        }

        /// <summary>
        /// Construct the provider with a serie of factories
        /// </summary>
        /// <param name="fs">the list of factories that will be associated to this provider</param>
        public MITEBEX_Provider(IEnumerable<MITEBEX_IAbstractFactory> fs)
        {
            if (fs == null)
            {
                throw new MITEBEX_ArgumentNullException(913L, "fs", "Cannot add a null set if factories to this provider !");
            }
            foreach (MITEBEX_IAbstractFactory f in fs)
            { 
                _factories.Add(f);
            }
        }
      
        #endregion

        #region IObserver Implementation

        /// <summary>
        /// Cleans up the cache
        /// </summary>
        public void ExecuteRules(object stateInfo)
        {
            // Entry point for the periodic rule run; stateInfo is ignored.
            lock (this)
            {
                CleanUpCache();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Return the factories that are associated to this provider
        /// </summary>
        public IList<MITEBEX_IAbstractFactory> Factories
        {
            get { return _factories; }
        }        
             
        /// <summary>
        /// Get an item from a provider (with full thread safety built in)
        /// If the item is already in cache, it is returned at once.
        /// Otherwise the item is loaded asynchronously and returned through the feedback delegate.
        /// </summary>
        /// <param name="code">The code of the object</param>               
        /// <param name="feedbackDelegate">delegate signature that this method uses to return item loading background feedback</param>
        public MITEBEX_IItemHandler GetItemAsync(MITEBEX_ICode code,  MITEBEX_ProviderGetItemAsyncFeedback feedbackDelegate, MITEBEX_IIdentityProfile identity)
        {
            // On a cache hit, the feedback delegate runs synchronously on the calling thread and
            // the item is also returned. On a miss, null is returned and the item arrives only
            // through the delegate.
            if (IsItemInCache(code))
            {
                MITEBEX_IItemHandler cacheItem = GetItem(code, identity);
                if (feedbackDelegate != null)
                { 
                    feedbackDelegate(this, cacheItem, null);
                }
                return cacheItem;
            }

            MITEBEX_ProviderGetItemAsyncFeedbackWrapper pWrap = new MITEBEX_ProviderGetItemAsyncFeedbackWrapper(code, feedbackDelegate, identity);
            BackgroundWorker worker = new BackgroundWorker();

            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(GetItemAsync_DoWork);
            // The completion handler closes over pWrap, so the same wrapper that DoWork filled
            // with RetrievedItem reaches the callback. BackgroundWorker raises this event on the
            // caller's synchronization context when one exists.
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e) { GetItemAsync_RunWorkerCompleted(pWrap, e); };
            worker.RunWorkerAsync(pWrap);        
            return null;
        }

        /// <summary>
        /// Background worker complete
        /// </summary>
        /// <param name="pWrap">the wrapper of the request</param>
        /// <param name="e"></param>
        void GetItemAsync_RunWorkerCompleted(MITEBEX_ProviderGetItemAsyncFeedbackWrapper pWrap, RunWorkerCompletedEventArgs e)
        {            
            if (pWrap.FeedbackDelegate != null)
            { 
                // When DoWork threw, e.Error holds that exception and RetrievedItem is still null.
                pWrap.FeedbackDelegate(this, pWrap.RetrievedItem, e.Error);
            }
        }

        /// <summary>
        /// The backgroundworker method for the async method
        /// </summary>
        /// <param name="sender">the object that sent this call</param>
        /// <param name="e">event arguments</param>
        void GetItemAsync_DoWork(object sender, DoWorkEventArgs e)
        {
            MITEBEX_ProviderGetItemAsyncFeedbackWrapper pWrap = (MITEBEX_ProviderGetItemAsyncFeedbackWrapper)e.Argument;
            MITEBEX_ICode code = pWrap.Code;
            MITEBEX_IIdentityProfile identity = pWrap.Identity;
            // The background load always uses the provider defaults for cache behaviour and
            // evaluator.
            pWrap.RetrievedItem = GetItem(code, DefaultNewlyLoadedItemBehaviour, DefaultItemEvaluator, identity);
            e.Result = pWrap;
        }

        /// <summary>
        /// Return an instance of the type specified
        /// asking to the correct factory inside our provider
        /// </summary>
        public MITEBEX_IFactoryGeneratedObject GetNewItemInstanceFromType(Type itemType, MITEBEX_IIdentityProfile identity)
        {
            if (itemType == null)
            {
                throw new MITEBEX_ArgumentNullException(914L, "itemType", "Cannot generate an instance with a null type.");
            }

            MITEBEX_IAbstractFactory factory = FindFactoryAbleToGenerateInstancesOfType(itemType);
            if (factory == null)
            {
                throw new MITEBEX_ArgumentException(915L, string.Format("Unable to find a factory able to generate an item with the given type '{0}'", itemType), "itemType");
            }

            return factory.GetNewItemInstanceFromType(itemType, identity);
        }

        /// <summary>
        /// Creare a new itemContainer from an existing item instance.
        /// </summary>
        /// <param name="itemIstance">The item instance that the new container must hold</param>
        /// <param name="cacheBehaviour">determine what cache behaviour will have the new created container</param>
        /// <param name="evaluator">The item handler rule evaluator</param>
        /// <returns>the itemContainer</returns>
        public MITEBEX_IItemHandler GetNewItemContainer(MITEBEX_IFactoryGeneratedObject itemIstance, MITEBEX_CacheBehaviour cacheBehaviour, MITEBEX_IItemHandlerEvaluator evaluator)
        {
            // A handler built with CacheItem is stored at once and replaces any entry with the
            // same code.
            MITEBEX_IItemHandler outValue = new MITEBEX_ItemHandler(this, itemIstance, cacheBehaviour, evaluator);
            // CacheItem throws when the instance type is not among the factories' supported types.
            if (cacheBehaviour == MITEBEX_CacheBehaviour.CacheItem)
            {
                CacheItem(outValue);
            }
            return outValue;
        }

        
        /// <summary>
        /// Get an item from a provider (with full thread safety built in)
        /// </summary>
        /// <param name="key">The key of the object</param>
        public MITEBEX_IItemHandler GetItem(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            return GetItem(key, DefaultNewlyLoadedItemBehaviour, DefaultItemEvaluator, identity);
        }

        /// <summary>
        /// Checks if an object exists
        /// </summary>
        /// <param name="key">The key of the object</param>
        /// <returns>true if the object is present in the in memory cache/storage</returns>
        public bool Exists(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            if (IsItemInCache(key))
            {
                return true;
            }
            // Only the first factory that accepts the key is asked. Other factories are not
            // consulted even when that source reports false.
            MITEBEX_IAbstractFactory factory = FindFactoryAbleToGenerateInstancesOfKey(key);
            if (factory == null)
            {
                return false;
            }
            return factory.Source.CheckDataExistence(key, identity);
        }

        /// <summary>
        /// Find a factory able to process a given key
        /// </summary>
        /// <param name="key">the given key</param>
        /// <returns>the factory able to generate a new item instance from this key, null otherwise</returns>
        private MITEBEX_IAbstractFactory FindFactoryAbleToGenerateInstancesOfKey(MITEBEX_ICode key)
        {
            foreach (MITEBEX_IAbstractFactory f in _factories)
            {
                if (f.CanGenerateInstancesOfKey(key))
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// Find a factory able to process a given type
        /// </summary>
        /// <param name="t">the given type</param>
        /// <returns>the factory able to generate a new item instance of this type, null otherwise</returns>
        private MITEBEX_IAbstractFactory FindFactoryAbleToGenerateInstancesOfType(Type t)
        {
            foreach (MITEBEX_IAbstractFactory f in _factories)
            {
                if (f.CanGenerateInstancesOfType(t))
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// Get an item from a provider (with full thread safety built in)
        /// </summary>
        /// <param name="key">The key of the object</param>
        /// <param name="cacheBehaviour">How much the item must be cached</param>
        public MITEBEX_IItemHandler GetItem(MITEBEX_ICode key, MITEBEX_CacheBehaviour cacheBehaviour, MITEBEX_IIdentityProfile identity)
        {
            return GetItem(key, cacheBehaviour, DefaultItemEvaluator, identity);
        }

        /// <summary>
        /// Get an item from a provider (with full thread safety built in)
        /// </summary>
        /// <param name="key">The key of the object</param>
        /// <param name="cacheBehaviour">How much the item must be cached</param>
        /// <param name="evaluator">Item rule evaluator</param>
        public MITEBEX_IItemHandler GetItem(MITEBEX_ICode key, MITEBEX_CacheBehaviour cacheBehaviour, MITEBEX_IItemHandlerEvaluator evaluator, MITEBEX_IIdentityProfile identity)
        {
            if (key == null)
            {
                throw new MITEBEX_ArgumentNullException(919L, "key", "The given key is null !");
            }
            if (evaluator == null)
            {
                throw new MITEBEX_ArgumentNullException(921L, "evaluator", "The given life rule is null !");
            }

            // A cached entry is returned as is, whatever cacheBehaviour or evaluator are passed
            // in.
            lock (_cache)
            {
                if (IsItemInCache(key))
                {
                    return _cache[key];
                }
            }

            MITEBEX_IFactoryGeneratedObject itemIstance = GetNewItemInstanceFromKey(key, identity);
            MITEBEX_IItemHandler outVal = GetNewItemContainer(itemIstance, cacheBehaviour, evaluator);

            // GetNewItemContainer has already cached the handler in this case. This second call
            // only stores the same handler again under the same code.
            if (cacheBehaviour == MITEBEX_CacheBehaviour.CacheItem)
            {
                CacheItem(outVal);
            }

            return outVal;            
        }

        /// <summary>
        /// Return an instance of the object specified by the key using the first
        /// factory associated that is able to do that
        /// </summary>
        public MITEBEX_IFactoryGeneratedObject GetNewItemInstanceFromKey(MITEBEX_ICode key, MITEBEX_IIdentityProfile identity)
        {
            // The first registered factory that accepts the key wins. Registration order therefore
            // decides which factory loads an item.
            MITEBEX_IAbstractFactory factory = FindFactoryAbleToGenerateInstancesOfKey(key);
            if (factory == null)
            {
                throw new MITEBEX_ArgumentException(922L, string.Format("Unable to find a factory able to generate an item with the given key '{0}'", key), "key");
            }
            return factory.GetItem(key, identity);
        }

        /// <summary>
        /// Searches for the first item that matches the predicate delegate, if no item   
        /// is found in the cache, the items of the factories that are not cached are
        /// instantiated and checked, and the first matching one is cached.
        /// </summary> 
        /// <param name="match">Predicate Delegate, that checks if the item is OK</param>
        public MITEBEX_IItemHandler Find(Predicate<MITEBEX_IItemHandler> match, MITEBEX_IIdentityProfile identity)
        {
            if (match == null)
            {
                throw new MITEBEX_ArgumentNullException(1206L, "match", "Cannot execute a search inside '" + this + "' with a null predicate");
            }

            //1st: search in the cached items
            lock (_cache)
            {
                foreach (KeyValuePair<MITEBEX_ICode, MITEBEX_IItemHandler> pair in _cache)
                {
                    MITEBEX_IItemHandler current = pair.Value;
                    if (MITEBEX_ItemHandler.SafeCheck(current) && match(current))
                    {
                        return current;
                    }
                }
            }

            //2nd: search in the supported factories
            foreach (MITEBEX_IAbstractFactory f in _factories)
            {
                MITEBEX_ICode[] keys = f.Source.GetAllKeys();
                foreach (MITEBEX_ICode key in keys)
                {
                    // Keys already in the cache are skipped here because they were checked in the
                    // first pass.
                    if (IsItemInCache(key) == false)
                    {                        
                        // Candidates are wrapped without caching. Only a matching item is cached,
                        // so a failed search leaves the cache unchanged. Unlike FindAll(match), an
                        // exception from f.GetItem is not caught and ends the search.
                        MITEBEX_IItemHandler currentHandler = GetNewItemContainer(f.GetItem(key, identity), MITEBEX_CacheBehaviour.DontCacheItem, DefaultItemEvaluator);
                        if (MITEBEX_ItemHandler.SafeCheck(currentHandler) && match(currentHandler))
                        {
                            CacheItem(currentHandler);
                            return currentHandler;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A shortcut for the function Find(match) != null
        /// </summary>
        public bool Exists(Predicate<MITEBEX_IItemHandler> match, MITEBEX_IIdentityProfile identity)
        {
            return (Find(match, identity) != null);
        }

        /// <summary>
        /// Retrieves all the elements that match the conditions defined by the specified predicate
        /// </summary>  
        /// <param name="match">Predicate Delegate, that checks if the item is OK</param>
        public MITEBEX_IItemHandler[] FindAll(Predicate<MITEBEX_IItemHandler> match, MITEBEX_IIdentityProfile identity)
        {
            List<MITEBEX_IItemHandler> outValues = new List<MITEBEX_IItemHandler>();

            //1st: search in the cached items
            lock (_cache)
            {
                foreach (KeyValuePair<MITEBEX_ICode, MITEBEX_IItemHandler> pair in _cache)
                {
                    MITEBEX_IItemHandler current = pair.Value;
                    if (MITEBEX_ItemHandler.SafeCheck(current) && match(current))
                    {
                        outValues.Add(current);
                    }
                }
            }

            //2nd: search in the supported factories
            foreach (MITEBEX_IAbstractFactory f in _factories)
            {
                MITEBEX_ICode[] keys = f.Source.GetAllKeys();
                foreach (MITEBEX_ICode key in keys)
                {
                    if (IsItemInCache(key) == false)
                    {
                        MITEBEX_IFactoryGeneratedObject item = null;
                        try
                        {
                            // A key that fails to load is logged and skipped, so one bad record
                            // does not abort the whole search.
                            item = (f.GetItem(key, identity));
                        }
                        catch (Exception ex)
                        {
                            _log.Error("Cannot load item with key " + key, ex);
                        }

                        if (item != null)
                        {
                            MITEBEX_IItemHandler currentHandler = GetNewItemContainer(item, MITEBEX_CacheBehaviour.DontCacheItem, DefaultItemEvaluator);
                            if (MITEBEX_ItemHandler.SafeCheck(currentHandler) && match(currentHandler))
                            {
                                CacheItem(currentHandler);
                                outValues.Add(currentHandler);
                            }
                        }
                    }
                }
            }

            return outValues.ToArray();
        }

        /// <summary>
        /// Retrieves all the elements
        /// </summary>        
        public MITEBEX_IItemHandler[] FindAll(MITEBEX_IIdentityProfile identity)
        {
            List<MITEBEX_IItemHandler> outValues = new List<MITEBEX_IItemHandler>();

            //1st: search in the cached items
            lock (_cache)
            {
                foreach (KeyValuePair<MITEBEX_ICode, MITEBEX_IItemHandler> pair in _cache)
                {                
                    MITEBEX_IItemHandler current = pair.Value;
                    if (MITEBEX_ItemHandler.SafeCheck(current))
                    {
                        outValues.Add(pair.Value);
                    }
                }
            }

            //2nd: search in the supported factories
            foreach (MITEBEX_IAbstractFactory f in _factories)
            {
                MITEBEX_ICode[] keys = f.Source.GetAllKeys();
                foreach (MITEBEX_ICode key in keys)
                {
                    if (IsItemInCache(key) == false)
                    {
                        // Items loaded in this pass are never cached. Each call reloads every
                        // uncached key from every factory.
                        MITEBEX_IItemHandler currentHandler = GetNewItemContainer(f.GetItem(key, identity), MITEBEX_CacheBehaviour.DontCacheItem, DefaultItemEvaluator);
                        if (MITEBEX_ItemHandler.SafeCheck(currentHandler))
                        {
                            outValues.Add(currentHandler);
                        }
                    }
                }
            }

            return outValues.ToArray();
        }

        /// <summary>
        /// Checks if every item of this provider matches the conditions
        /// defined by the specified predicate
        /// </summary> 
        /// <param name="match">Predicate Delegate, that checks if the item is OK</param>
        public bool TrueForAll(Predicate<MITEBEX_IItemHandler> match, MITEBEX_IIdentityProfile identity)
        {
            // This loads every item of every factory. An empty provider yields true, because
            // List.TrueForAll returns true for an empty list.
            List<MITEBEX_IItemHandler> result = new List<MITEBEX_IItemHandler>(FindAll(identity));
            if (result.TrueForAll(match))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Find a set of objects inside all the loaded factories using a given
        /// named search routine with provided params
        /// </summary>
        /// <param name="searchHandlerKey">the key of the named search routine</param>
        /// <param name="paramsList">the parameters list to be used by the routines</param>
        /// <param name="identity">credentials to be used by the datasource</param>
        /// <returns>the items found in all the factories loaded</returns>
        public MITEBEX_IItemHandler[] FindBySearchHandler(string searchHandlerKey, SortedList<string, object> paramsList, MITEBEX_IIdentityProfile identity)
        {
            // outcome
            List<MITEBEX_IItemHandler> outValues = new List<MITEBEX_IItemHandler>();

            // aggregate search results from all the factories
            foreach (MITEBEX_IAbstractFactory factory in Factories)
            {                
                KeyValuePair<MITEBEX_ICode, XmlNode>[] pairs = factory.Source.FindBySearchHandler(searchHandlerKey, paramsList, identity);                    
                foreach (KeyValuePair<MITEBEX_ICode, XmlNode> pair in pairs)
                {
                    // create a new instance of this type
                    MITEBEX_IFactoryGeneratedObject newInstanceFromXmlNode = factory.GetNewItemInstanceFromType(factory.SupportedBasicTypes[0], identity);
                    newInstanceFromXmlNode.FromXmlNode(pair.Value);
                    // Results are cached only when the default behaviour is CacheItem, replacing
                    // any cached handler with the same code.
                    MITEBEX_IItemHandler newHandlerForThisInstance = GetNewItemContainer(newInstanceFromXmlNode, this.DefaultNewlyLoadedItemBehaviour, DefaultItemEvaluator);
                    outValues.Add(newHandlerForThisInstance);                                        
                }
            }
            
            // done !
            return outValues.ToArray();            
        }


        /// <summary>
        /// Count the objects inside all the loaded factories using a given
        /// named count routine with provided params
        /// </summary>
        /// <param name="countHandlerKey">the key of named count routine</param>
        /// <param name="paramsList">the parameters list to be used by the routines</param>
        /// <param name="identity">credentials to be used by the datasource</param>
        /// <returns>the number of items counted in all the factories loaded</returns>
        public int CountBySearchHandler(string countHandlerKey, SortedList<string, object> paramsList, MITEBEX_IIdentityProfile identity)
        {
            int outValue = 0;
            foreach (MITEBEX_IAbstractFactory factory in Factories)
            {
                // The counts from all factories are added in unchecked int arithmetic, so a total
                // above int.MaxValue wraps around.
                outValue += factory.Source.CountBySearchHandler(countHandlerKey, paramsList, identity);
            }
            return outValue;
        }


        /// <summary>
        /// Raises our notification event
        /// </summary>
        private void RaiseNotification(object sender, MITEBEX_ObserverNotification n)
        {
            if (Notification != null)
            {
                Notification(sender, n);
            }
        }

        #endregion

        #region Private Members
        
        /// <summary>
        /// Return all the supported types
        /// </summary>
        public Type[] GetSupportedTypes()
        {
            List<Type> outValues = new List<Type>();
            foreach (MITEBEX_IAbstractFactory f in _factories)
            {
                foreach (Type t in f.SupportedBasicTypes)
                {
                    // Duplicate types are removed, and the list keeps factory registration order
                    // with each factory's own order inside it.
                    if (!outValues.Contains(t))
                    {
                        outValues.Add(t);
                    }
                }
            }
            return outValues.ToArray();
        }
        
        /// <summary>
        /// Empties the cache
        /// </summary>
        public int ClearCache()
        {
            // The count is taken before the clear, so the return value is the number of entries
            // discarded.
            lock (_cache)
            {
                int outValue = _cache.Count;
                _cache.Clear();
                return outValue;
            }
        }

        /// <summary>
        /// Checks if a given item is in cache
        /// </summary>
        /// <param name="key">the key of the item</param>
        /// <returns>true if present, false otherwise</returns>
        public bool IsItemInCache(MITEBEX_ICode key)
        {            
            if (key == null)
            {
                throw new MITEBEX_ArgumentNullException(923L, "key", "The given key is empty or null !");
            }

            bool outValue;
            try
            {
                lock (_cache)
                {
                    outValue = _cache.ContainsKey(key);
                }
            }
            catch (Exception ex)
            {
                // A failing ContainsKey does not propagate. Instead the whole cache is replaced by
                // an empty list and the method reports false, so every cached handler is dropped
                // and is reloaded on the next request.
                _log.Error("Unexpected error in  MITEBEX_Provider.IsItemInCache -> _cache.ContainsKey(key);. Maybe a MS bug ?", ex);

                try
                {
                    _log.Info("Dumping and reallocating cache after inexpected error in  MITEBEX_Provider.IsItemInCache -> _cache.ContainsKey(key);");
                    // Only the field is reassigned. Code that already holds or enumerates the old
                    // list keeps the old instance.
                    _cache = new SortedList<MITEBEX_ICode, MITEBEX_IItemHandler>();
                    _log.Info("Dumped and reallocated cache after inexpected error in  MITEBEX_Provider.IsItemInCache -> _cache.ContainsKey(key);");
                }
                catch (Exception ex2)
                {
                    _log.Error("Unexpected error trying to dump and reallocate MITEBEX_Provider_cache. Maybe a MS bug ?", ex2);
                }                
                
                outValue = false;
            }
            return outValue;
        }

        /// <summary>
        /// Cache a given itemContainer
        /// </summary>
        /// <param name="itemHandler"> The given itemHandler</param>
        private void CacheItem(MITEBEX_IItemHandler itemHandler)
        {
            if (itemHandler == null)
            {
                throw new MITEBEX_ArgumentNullException(924L, "itemHandler", "The given itemContainer is null !");
            }
            if (!IsItemSupportedByCache(itemHandler))
            {
                throw new MITEBEX_ArgumentException(925L, "The given item is not supported by the cache !", "itemHandler");
            }
            // Adds a new code or replaces the handler for an existing code, so a later handler for
            // the same code always wins.
            lock (_cache)
            {
                if (!_cache.ContainsKey(itemHandler.Code))
                {
                    _cache.Add(itemHandler.Code, itemHandler);
                }
                else
                {
                    _cache[itemHandler.Code] = itemHandler;
                }
            }
        }

        /// <summary>
        /// Checks if a given itemContainer is supported by the cache
        /// </summary>
        /// <param name="itemHandler">The given itemContainer</param>
        /// <returns>true if ok, otherwise false</returns>
        public bool IsItemSupportedByCache(MITEBEX_IItemHandler itemHandler)
        {
            if (itemHandler == null)
            {
                return false;
            }
            // A null DynamicReference is passed on to the reflection check unchanged.
            return IsItemSupportedByCache(itemHandler.DynamicReference);
        }

        /// <summary>
        /// Checks if a given itemContainer is supported by the cache
        /// </summary>
        /// <param name="obj">The given itemContainer</param>
        /// <returns>true if ok, otherwise false</returns>
        public bool IsItemSupportedByCache(MITEBEX_IFactoryGeneratedObject obj)
        {         
            foreach (Type t in GetSupportedTypes())
            {
                if (MITEBEX_UtilsReflection.IsInstanceDerivedFromType(obj, t))
                {
                    return true;
                }
            }
            return false;
        }        

        /// <summary>
        /// Loads all the items of all the factories
        /// </summary>
        public List<MITEBEX_IItemHandler> PrecacheAllItems(MITEBEX_IIdentityProfile identity)
        {
            List<MITEBEX_IItemHandler> outValues = new List<MITEBEX_IItemHandler>();

            foreach (MITEBEX_IAbstractFactory fact in _factories)
            {
                MITEBEX_IDAL source = fact.Source;
                MITEBEX_ICode[] keys = source.GetAllKeys();
                foreach (MITEBEX_ICode key in keys)
                {
                    // Uses GetItem, so items already cached are returned as they are and not
                    // reloaded. New items are cached only when the default behaviour is CacheItem.
                    MITEBEX_IItemHandler newHandler = GetItem(key, DefaultNewlyLoadedItemBehaviour, DefaultItemEvaluator, identity);                    
                    outValues.Add(newHandler);
                }
            }

            return outValues;
        }

        /// <summary>
        /// Remove all the items that cannot be used
        /// </summary>
        private void CleanUpCache()
        {
            if (_log.IsDebugEnabled)
            {
                _log.Debug("CleanUpCache: START");
            }
            // This locks on _cache, while ExecuteRules already holds the lock on this. Every
            // member that reads, changes or enumerates the cache takes the same lock on _cache.
            lock (_cache)
            {
                try
                {
                    // The keys are copied first because _cache.Remove runs inside the loop, and
                    // removing while enumerating a SortedList would throw.
                    MITEBEX_ICode[] keys = new MITEBEX_ICode[_cache.Keys.Count];
                    _cache.Keys.CopyTo(keys, 0);
                    if (_log.IsDebugEnabled)
                    {
                        _log.Debug("CleanUpCache: checking " + keys.Length + " keys...");
                    }
                    foreach (MITEBEX_ICode key in keys)
                    {
                        MITEBEX_IItemHandler curr = _cache[key];
                        // Deleted handlers leave the cache. Flush candidates stay under their key
                        // and are only flushed, so a later lookup still finds the same handler.
                        if (curr.IsInstanceDeleted)
                        {
                            if (_log.IsDebugEnabled)
                            {
                                _log.Debug("Removing handler from list due to killed state: " + curr);
                            }
                            _cache.Remove(key);
                        }
                        else if (curr.CandidateForFlush)
                        {
                            if (_log.IsDebugEnabled)
                            {
                                _log.Debug("Flushing item from cache: " + curr);
                            }
                            curr.Flush();                           
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception stops the pass and leaves the remaining keys unchecked until
                    // the next run.
                    _log.Error("Unable to execute CleanUpCache", ex);
                }
            }
            if (_log.IsDebugEnabled)
            {
                _log.Debug("CleanUpCache: COMPLETED");
            }
        }

        /// <summary>
        /// Iterates thru all the cached items and save them
        /// </summary>
        /// <param name="identity">credentials to be used by the datasource</param>
        /// <returns>the number of saved items</returns>
        public int SaveAllCachedItems(MITEBEX_IIdentityProfile identity)
        {
            int outValue = 0;
            // This enumerates the live cache under its lock. Anything that adds to or removes
            // from _cache on this thread during a SaveData call makes the enumeration throw.
            lock (_cache)
            {
                foreach (KeyValuePair<MITEBEX_ICode, MITEBEX_IItemHandler> item in _cache)
                {
                    MITEBEX_IItemHandler handler = item.Value;                
                
                    if (handler.DynamicReference != null )
                    {
                        // Handlers without a loaded instance are skipped and not counted.
                        handler.DynamicReference.SaveData(MITEBEX_DataSourceSaveMode.AllowOverwriteWithBackup, identity);
                        outValue++;
                    }
                }
            }
            return outValue;
        }

        /// <summary>
        /// Load all the items and save them
        /// </summary>
        /// <returns>the number of saved items</returns>
        public int LoadAndSaveAllItems(MITEBEX_IIdentityProfile identity)
        {
            int outValue = 0;

            // FindAll does not cache the items it loads from the sources, so the saved instances
            // are not the ones later handed out by GetItem.
            MITEBEX_IItemHandler[] items = this.FindAll(identity);

            foreach (MITEBEX_IItemHandler item in items)
            {              
                if (item.DynamicReference != null)
                {
                    item.DynamicReference.SaveData(MITEBEX_DataSourceSaveMode.AllowOverwriteWithBackup, identity);
                    outValue++;
                }
            }

            return outValue;
        }


        #endregion


        #region System.Object

        /// <summary>
        /// Overrides the default object tostring
        /// </summary>
        public override string ToString()
        {
            // Calls GetSupportedTypes, so the cost grows with the number of factories and types.
            return string.Format("Provider: {0} factories, {1} basic types supported", _factories.Count, GetSupportedTypes().Length);
        }

        #endregion

        #region Helper class for GetItemAsync feedback



        public class MITEBEX_ProviderGetItemAsyncFeedbackWrapper: MITEBEX_IImpersonated
        {            
            public MITEBEX_ProviderGetItemAsyncFeedbackWrapper(MITEBEX_ICode code, MITEBEX_ProviderGetItemAsyncFeedback feedBackDelegate, MITEBEX_IIdentityProfile identity)
            {
                Code = code;
                FeedbackDelegate = feedBackDelegate;
                Identity = identity;
            }

            public MITEBEX_ICode Code { get; private set; }
            public MITEBEX_ProviderGetItemAsyncFeedback FeedbackDelegate { get; private set; }
            public MITEBEX_IItemHandler RetrievedItem { get; internal set; }
            public MITEBEX_IIdentityProfile Identity { get; private set; }
        }

        #endregion

        /// <summary>
        /// Creates or updates one item from an XML document and then saves it. It returns null when
        /// the document is null, when no readable key is found, or when no factory reports a type
        /// for the key.
        /// </summary>
        public MITEBEX_IFactoryGeneratedObject CreateOrUpdateByXmlDocument(XmlDocument xmlDocument, string codeXPath, MITEBEX_IIdentityProfile identity, MITEBEX_DataSourceSaveMode saveMode)
        {
            if (xmlDocument == null)
            {
                return null;
            }
            
            // An empty or null codeXPath falls back to the path //code/codeValue, so callers may
            // pass nothing for documents that follow that layout.
            string keyXPath = MITEBEX_Utils.GetFirstNotEmptyAndNotNullString(new string[] {codeXPath, @"//code/codeValue"});            
            // The text at the selected node becomes the item key. If the node is missing, the
            // method returns null further down rather than throwing.
            string strKey = MITEBEX_Utils.SafeCastToString(xmlDocument.SelectSingleNode(keyXPath));
            if (!MITEBEX_Utils.HasReadableContent(strKey))
            {
                return null;
            }

            MITEBEX_StringCode key = new MITEBEX_StringCode(strKey);
            MITEBEX_IFactoryGeneratedObject outValue = null;

            // Exists checks the cache first and then the data source of the first matching
            // factory. When it succeeds, the existing item is loaded (and cached if the default
            // behaviour says so) and then overwritten from the XML.
            if (Exists(key, identity))
            {
                MITEBEX_IItemHandler handler = GetItem(key, identity);
                outValue = handler.DynamicReference;
            }
            else
            {
                // The first factory able to generate the key gives the type, as in
                // GetNewItemInstanceFromKey.
                MITEBEX_IAbstractFactory keyFactory = FindFactoryAbleToGenerateInstancesOfKey(key);
                Type t = keyFactory == null ? null : keyFactory.GetRequestedObjectTypeFromKey(key);

                if (t == null)
                {
                    return null;
                }
                // Throws when no factory can generate instances of t, even though a factory
                // reported t for the key.
                outValue = GetNewItemInstanceFromType(t, identity);                  
                MITEBEX_ItemHandler newHandler = new MITEBEX_ItemHandler(this, outValue, DefaultNewlyLoadedItemBehaviour, DefaultItemEvaluator);                
            }

            // The instance is filled from the XML before SaveData. Swapping these two steps would
            // save the old or empty state.
            outValue.FromXmlDom(xmlDocument);
            outValue.SaveData(saveMode, identity);
            return outValue;
        }
    }
}
