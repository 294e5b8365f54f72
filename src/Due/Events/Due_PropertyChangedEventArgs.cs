using System;
using Due.Utils;
using Due.Sys;
using System.Runtime.InteropServices;

namespace Due.Events
{
    /// <summary>
    /// Evento di modifica di una proprietà all'interno di una classe Wrapper
    /// </summary>
    [ComVisible(true)] 
    public class Due_PropertyChangedEventArgs : EventArgs
    {
        #region private members
        /// <summary>
        /// All three fields are set once in the constructor, so the event args cannot change after
        /// creation.
        /// </summary>
        private readonly string _propertyName;
        private readonly object _oldValue, _newValue;
        #endregion

        #region Constructors
        /// <summary>
        /// Imposta i valori della proprietà da argomento
        /// 
        /// </summary>
        public Due_PropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
        {
            // Only the property name must have content. Old and new values may be null, and
            // nothing checks that they differ.
            if (!Due_StringUtils.HasContent(propertyName))
                throw new ArgumentException("Cannot use an empty or null property name");

            _propertyName = propertyName;
            _oldValue = oldValue;
            _newValue = newValue;
        }
        #endregion

        #region public members
        /// <summary>
        /// Nome della proprietà modificata
        /// 
        /// </summary>
        public string PropertyName { get { return _propertyName; } }
        /// <summary>
        /// Ritorna il valore vecchio della proprietà
        /// 
        /// </summary>
        public object OldValue { get { return _oldValue; } }
        /// <summary>
        /// Ritorna il nuovo valore della proprietà
        /// 
        /// </summary>
        public object NewValue { get { return _newValue; } }
        #endregion

    }
}
