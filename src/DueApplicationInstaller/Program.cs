#region using

using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using log4net;
using log4net.Config;

using Due.Data;
using Due.Sys;

#endregion

namespace Due.ApplicationInstaller
{
    /// <summary>
    /// Avvio del programma: parametri della riga di comando, log, managers e contesto dell'applicazione
    /// (icona nella barra di notifica e finestra di stato).
    /// </summary>
    public static class Program
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// Un parametro "/chiave=valore" o "/chiave"; il resto della riga è un percorso.
        /// </summary>
        private static readonly Regex SWITCH_REGEX = new Regex(@"^/(?<key>\w+)(=(?<value>.*))?$", RegexOptions.Singleline);

        /// <summary>
        /// Nome del programma, dato al suo collegamento sul desktop.
        /// </summary>
        public static string UpdaterName
        {
            get { return "selvaRio Installer"; }
        }

        public static Due_AI_ApplicationContext ApplicationContext { get; private set; }

        [STAThread]
        public static void Main(string[] args)
        {
            XmlConfigurator.Configure();

            try
            {
                Hashtable parameters = ParseArguments(args);

                Due_SqlRegistryCurrentApplicationInstanceConnectionProvider connectionProvider = new Due_SqlRegistryCurrentApplicationInstanceConnectionProvider("DUE");
                Due_ManagersPool.AddManager(new Due_SqlServerInfoManager(connectionProvider, connectionProvider));
                Due_ManagersPool.AddManager(new Due_ConnectionManager(connectionProvider));

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                using (ApplicationContext = new Due_AI_ApplicationContext(parameters))
                {
                    Application.Run(ApplicationContext);
                }
            }
            catch (Exception ex)
            {
                _log.Fatal("Main", ex);
            }
        }

        /// <summary>
        /// Le chiavi "/chiave=valore" tengono maiuscole e minuscole come scritte ("/chiave" sola vale "");
        /// un argomento che non è un parametro è il pacchetto trascinato sull'eseguibile: l'aggiornamento da
        /// pacchetto locale ("upp").
        /// </summary>
        public static Hashtable ParseArguments(string[] args)
        {
            Hashtable parameters = new Hashtable();
            foreach (string arg in args)
            {
                Match match = SWITCH_REGEX.Match(arg);
                if (match.Success)
                {
                    parameters[match.Groups["key"].Value] = match.Groups["value"].Value;
                }
                else
                {
                    parameters["upp"] = arg;
                }
            }
            return parameters;
        }
    }
}
