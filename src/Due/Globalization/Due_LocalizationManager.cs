using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using log4net;
using System.Threading;
using System.Runtime.InteropServices;

namespace Due.Globalization
{ 
    [ComVisible(true)] 
    public static class Due_LocalizationManager
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_LocalizationManager));

        /// <summary>
        /// Both collections are created here and their setters are private, so they are never null
        /// for callers.
        /// </summary>
        static Due_LocalizationManager()
        {
            SupportedCultures = new List<CultureInfo>();
            LocalizationProviders = new Due_LocalizedResourceProviderList();
        }

        public static Due_LocalizedResourceProviderList LocalizationProviders { get; private set; }

        /// <summary>
        /// Elenco delle culture supportate attualmente dal manager
        /// </summary>
        public static IList<CultureInfo> SupportedCultures { get; private set; }

        /// <summary>
        /// Cultura corrente impostata
        /// Se impostata modifica la CurrentUICulture con evidenti modifiche alla versione del 
        /// framework .Net precedente alla 3.0 di conseguenza.
        /// Per tale motivo le versioni successive alla 3.0 del software devono comunque essere retrocompatibili
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            // Reads and writes CurrentUICulture of the calling thread only. The thread's
            // CurrentCulture and other threads keep their own settings.
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;

                // Logging and notification happen only when there is at least one subscriber. The
                // sender is null because the class is static.
                if (CultureChanged != null)
                {
                    _log.InfoFormat("CurrentCulture={0}", CurrentCulture);
                    CultureChanged(null, EventArgs.Empty);
                }
            }
        }

        public static event EventHandler CultureChanged;

        /// <summary>
        /// Restituisce il valore che corrisponde alla chiave.
        /// La chiave deve essere nella forma:
        /// chiave:proprietà
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetValue(string key)
        {
            // Lookup is delegated entirely to the provider list. Per the summary, the key has the
            // form "key:property".
            return LocalizationProviders.GetValue(key);
        }
        /// <summary>
        /// Restituisce la stringa che corrisponde alla chiave passata per parametro
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetString(string key, string defaultValue)
        {
            return LocalizationProviders.GetString(key, defaultValue);
        }
    }
}
