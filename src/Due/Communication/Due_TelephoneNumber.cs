using Due.Utils;
using Due.Sys;
using System;
using System.Runtime.InteropServices;

namespace Due.Communication
{ 
    /// <summary>
    /// Holds a phone number that is only ever set to a cleaned and validated string. Until Value is
    /// first set, both Value and ToString return null.
    /// </summary>
    [ComVisible(true)] 
    public sealed class Due_TelephoneNumber : Due_IHasValue<string>
    {
        #region private members

        private string _value = null;

        #endregion

        #region Public members
        public string Value
        {
            get { return _value; }
            set
            {
                // Null or empty input is rejected before cleaning. The second check after cleaning
                // is still needed because cleaning can strip the whole input.
                if (!Due_StringUtils.HasContent(value))
                    throw new ArgumentException("Impossibile impostare un numero di telefono nullo", "value");

                //Clean the input phone number using regular expressions
                value = Due_CommunicationUtils.CleanPhoneNumber(value);

                //Check the input phone number basing upon international cellular standards
                if (!Due_StringUtils.HasContent(value) || !Due_CommunicationUtils.IsValidPhoneNumber(value))
                    throw new ArgumentException("Il numero di telefono non è valido", "value");

                _value = value;
            }
        }
        #endregion

        #region Object methods

        /// <summary>
        /// Ritorna la stringa con il numero di telefono
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return _value;
        }

        /// <summary>
        /// Ritorna il numero di telefono anteponendo il prefisso nazionale
        /// </summary>
        /// <param name="prefix">Prefisso nazionale (+39)</param>
        /// <returns></returns>
        public string ToString(string prefix)
        {
            // If no number has been set, this returns just the prefix, since concatenating a null
            // string adds nothing.
            return prefix + ToString();
        }
        #endregion
    }
}
