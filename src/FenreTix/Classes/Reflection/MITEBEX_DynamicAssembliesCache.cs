using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

using log4net;

using FenreTix.Classes.Codes;
using FenreTix.Classes.Services;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Reflection
{
    /// <summary>
    /// Concrete MITEBEX_DynamicAssembliesCache
    /// </summary>
    [ComVisible (true)]
    public class MITEBEX_DynamicAssembliesCache : MITEBEX_AssembliesAnalyzer, MITEBEX_IDynamicAssembliesCache
    {
        #region --> Inizializzazioni e distruzioni <--

        /// <summary>
        /// Initialize a new instance of this class
        /// </summary>
        /// <param name="parent">Service owner</param>
        public MITEBEX_DynamicAssembliesCache(MITEBEX_IService parent)
            : base(parent)
        {
            // Both caches are keyed by full name in SortedList, so lookups need the exact name.
            // Iteration runs in key order, not in load order.
            _assembliesCacheList = new SortedList<string, Assembly>();
            _alreadySearchedTypesList = new SortedList<string, Type>();
        }

        #endregion

        #region --> Modulo di funzionamento <--

        /// <summary>
        /// Carica ed esegue il caching di un assembly dal percorso indicato
        /// </summary>
        /// <param name="nome">Percorso del file dell'assembly da caricare</param>
        /// <returns>Ritorna una istanza di un oggetto Assembly</returns>
        public Assembly CacheAssembly(string nome)
        {
            if (string.IsNullOrEmpty(nome))
            {
                _log.Error("Error, the assembly name is empty or null !");
                return null;
            }

            _log.Info("Caching " + nome + "...");

            //Carico l'assembly dalla posizione indicata
            try
            {
                // LoadFrom loads by file path. Any exception in this block is logged and turned
                // into a null return, including one thrown by an AssemblyCached handler after the
                // assembly is already cached (CacheAssembly(Assembly) raises the event).
                Assembly a = System.Reflection.Assembly.LoadFrom(nome);
                if (a == null)
                {
                    _log.Error("Error, unable to load " + nome);
                    return null;
                }
                else
                    _log.Info(nome + " loaded succesfully !");

                //Cache 
                if (CacheAssembly(a) == null)
                {
                    _log.Error("Error, unabled to cache " + nome);
                    return null;
                }
                else
                    _log.Info(nome + " cached succesfully !");

                return a;
            }
            catch (Exception ex)
            {
                _log.Error("Error, unabled to cache " + nome, ex);
                return null;
            }
        }

        /// <summary>
        /// Esegue il caching di un Assembly dato
        /// </summary>
        /// <param name="appoAss">Riferimento a un assembly del quale fare il caching</param>
        /// <returns>Il riferimento dato, o null se non riuscito</returns>
        public Assembly CacheAssembly(Assembly appoAss)
        {
            if (appoAss == null)
            {
                _log.Warn("Cannot cache a null assembly reference !");
                return null;
            }

            try
            {
                // An assembly whose FullName is already cached is not stored again, and the first
                // instance stays. The given reference is still returned and AssemblyCached is
                // still raised.
                if (!_assembliesCacheList.ContainsKey(appoAss.FullName))
                {
                    _assembliesCacheList.Add(appoAss.FullName, appoAss);
                }
            }
            catch (Exception ex)
            {
                _log.Warn("Error, unabled to cache the given assembly", ex);
                return null;
            }

            //Notifico
            OnAssemblyCached(new MITEBEX_DynamicAssembliesCacheEventArgs(appoAss));
            return appoAss;
        }

        #endregion

        #region --> Rilettura assembly <--

        /// <summary>
        /// Dato un FullName di un Type (Method, Property, Parameter, ecc ...) analizza e restituisce il relativo Type
        /// </summary>
        /// <param name="fullName">Nome completo del Type cercato, es Data.MITEBEX_MyType</param>
        /// <param name="propagaACorrelati">Se True, esegue la ricerca dopo aver analizzato l'intero set di Assemblies e i relativi Assemblies referenziati</param>
        /// <returns>Un'istanza di Type, oppure null</returns>
        public Type GetType(string fullName, bool propagaACorrelati)
        {
            //Se lo trovo direttamente in memoria (anche in sistemi esterni a .NET) restituisco direttamente quello
            Type t = System.Type.GetType(fullName);

            // Type.GetType searches only the calling assembly and mscorlib unless the name is
            // assembly-qualified. It throws on a null name before the cache below is reached. A
            // hit is stored under t.FullName, which differs from the requested name when that name
            // was assembly-qualified.
            if (t != null)
            {
                //Aggiungo solo se occorre
                if (!_alreadySearchedTypesList.ContainsKey(t.FullName))
                    _alreadySearchedTypesList.Add(t.FullName, t);

                return t;
            }

            //Altrimenti lo cerco negli assemblati cachati (quelli degli addins, es)
            return GetTypeFromCachedAssemblies(fullName, propagaACorrelati);
        }

        /// <summary>
        /// Dato un FullName di un Type (Method, Property, Parameter, ecc ...) analizza e restituisce l'istanza di Type relativa
        /// </summary>
        /// <param name="fullName">Nome completo del Type cercato, es Data.MITEBEX_MyType</param>
        /// <param name="propagaACorrelati">Se True, esegue la ricerca dopo aver analizzato l'intero set di Assemblies e i relativi assemblies referenziati</param>
        /// <returns>Un'istanza di Type, oppure null</returns>
        public Type GetTypeFromCachedAssemblies(string fullName, bool propagaACorrelati)
        {
            if (string.IsNullOrEmpty(fullName))
                return null;

            string localNameSpace = MITEBEX_NameSpacesHelper.getNameSpaceDaFullName(fullName);
            string className = MITEBEX_NameSpacesHelper.getNomeLocaleClasseDaFullName(fullName);

            // A name without a namespace part is never found in the cached assemblies.
            if (string.IsNullOrEmpty(localNameSpace))
                return null;

            if (string.IsNullOrEmpty(className))
                return null;

            Type t = null;

            //Cerco il Type nella mia lista, se già presente non è necessario reflection
            t = SearchTypeInAlreadySearchedList(fullName);
            // Earlier hits, including those stored by GetType and SafeAddType, skip reflection.
            if (t != null)
                return t;

            //Scarico tutti i parametri trovati nei vari assembly
            Type[] tArray = null;

            // Assemblies are scanned in FullName order, so when two define the same type name the
            // first in that order wins.
            foreach (Assembly asm in _assembliesCacheList.Values)
            {
                //Analizzo l'entry point dell'assembly per gli opportuni parametri
                if (propagaACorrelati)
                    //Anche Referenziati
                    tArray = GetTypesFromAssemblyAndItsReferenced(asm, localNameSpace);
                else
                    //Solo entry point
                    tArray = GetTypesFromAssembly(asm, localNameSpace);

                if (tArray == null)
                    continue;

                //Cerco il Type richiesto e lo restituisco
                foreach (Type tt in tArray)
                {
                    t = tt;

                    //Cerco quello col giusto Full name e lo restituisco
                    if (t.FullName == fullName)
                    {
                        //Aggiungo se occorre
                        if (!_alreadySearchedTypesList.ContainsKey(t.FullName))
                            _alreadySearchedTypesList.Add(t.FullName, t);

                        return t;
                    }

                }
            }

            //Altrimenti
            return null;
        }

        /// <summary>
        /// Cerca uno specifico tipo già analizzato in precedenza
        /// </summary>
        /// <param name="fullName">Nome completo del Type da cercare</param>
        /// <returns>Un'istanza di Type se esiste nella mia cache interna</returns>
        private Type SearchTypeInAlreadySearchedList(string fullName)
        {
            if (string.IsNullOrEmpty(fullName))
                return null;

            if (_alreadySearchedTypesList.ContainsKey(fullName))
                return _alreadySearchedTypesList[fullName];

            return null;
        } 

        #endregion

        #region --> Ridefiniti da classi base <--

        /// <summary>
        /// Restituisce il nome una stringa leggibile da utente che rappresenta il servizio.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Dynamic assemblies analyzer and cacher";
            }
        } 

        #endregion

        #region --> Come da interfaccia <--

        /// <summary>
        /// Notifica che un assembly è stato cachato
        /// </summary>
        public event MITEBEX_DynamicAssembliesCacheEventHandler AssemblyCached;

        /// <summary>
        /// Raised when an assembly has been cached
        /// </summary>
        /// <param name="e">MITEBEX_DynamicAssembliesCache instance data</param>
        public virtual void OnAssemblyCached(MITEBEX_DynamicAssembliesCacheEventArgs e)
        {
            if (AssemblyCached != null)
                AssemblyCached(this, e);
        } 

        #endregion

        #region --> Add safe sobre campi protected <--

        /// <summary>
        /// Adds a type into the dedicated service inner list if it's not already present.
        /// </summary>
        /// <param name="typeFullName">Type fullname to add</param>
        /// <param name="type">Type to add</param>
        /// <returns>True if the type has been added, false otherwise.</returns>
        public bool SafeAddType(string typeFullName, Type type)
        {
            if (MITEBEX_Utils.HasReadableContent(typeFullName) == false)
                return false;

            if (type == null)
                return false;

            // An existing entry is kept and true is still returned, so true does not mean the type
            // was added. The key is the caller's name, which need not equal type.FullName.
            if (!_alreadySearchedTypesList.ContainsKey(typeFullName))
                _alreadySearchedTypesList.Add(typeFullName, type);

            return true;
        }

        #endregion

        #region --> Variabili <--

        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_DynamicAssembliesCache));

        /// <summary> La lista degli assembly esterni (CORRELATI) cachati
        /// </summary>
        protected SortedList<string, Assembly> _assembliesCacheList;

        /// <summary>
        /// Lista dei Type già analizzati e cercati
        /// </summary>
        protected SortedList<string, Type> _alreadySearchedTypesList;
        #endregion

    }

}
