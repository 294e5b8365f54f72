/*
 * Holds a user id and password pair whose constructor rejects empty values and accepts only one
 * fixed pair, throwing ArgumentException otherwise.
 */
namespace Due.Security
{
    using System;
    using Due.Utils;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public class Due_CredenzialiUtente
    {
        private string _uid;
        private string _pwd;

        public Due_CredenzialiUtente(string uid, string pwd)
        {
            // Verifico che vi sia un nome utente per i parametri di accesso
            if (!Due_StringUtils.HasContent(uid))
                throw new ArgumentException("Impossibile validare un nome utente non valido");

            // Verifico che vi sia una password per i parametri di accesso
            if (!Due_StringUtils.HasContent(pwd))
                throw new ArgumentException("Impossibile validare una password non valida");

            // Both values must equal the literals compared here; the comparison is ordinal and
            // case-sensitive, so SA fails.
            if (uid != "sa" || pwd != "<ADMIN_PASSWORD>")
                throw new ArgumentException("Le chiavi di autenticazione sono errate");

            _uid = uid;
            _pwd = pwd;
        }
        /// <summary>
        /// The setters skip the constructor checks, so any value can be set later.
        /// </summary>
        public string Uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
        public string Pwd
        {
            get { return _pwd; }
            set { _pwd = value; }
        }

        /// <summary>
        /// Only the UID is written, e.g. Credenziali:UID=sa; the password never appears in the
        /// text.
        /// </summary>
        public override string ToString()
        {
            string result = "Credenziali:";
            result += "UID=" + Uid;

            return result;
        }
    }
}
