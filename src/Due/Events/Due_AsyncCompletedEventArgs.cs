/*
 * Completion arguments for the asynchronous pattern that carry a typed state: the constructor
 * hands error, cancel flag and state to AsyncCompletedEventArgs, and Value reads that state back
 * as T.
 */
using System;
using System.ComponentModel;
using Due.Utils;
using Due.Sys;
using System.Runtime.InteropServices;

namespace Due.Events
{
    /// <summary>
    /// Evento da generare per l'asynchronous pattern
    /// </summary>
    [ComVisible(true)] 
    public class Due_AsyncCompletedEventArgs<T> : AsyncCompletedEventArgs, Due_IHasValueGet<T>
    {
        /// <summary>
        /// The state is typed T here, so the cast in Value always matches what was stored.
        /// </summary>
        public Due_AsyncCompletedEventArgs(Exception error,
                                       bool cancelled,
                                       T userState)
            : base(error,cancelled, userState)
        {
        }

        /// <summary>
        /// Valore generico dei parametri dell'evento
        /// Su questa proprietà posso salvare qualunque cosa
        /// </summary>
        public T Value { get { return (T)this.UserState; } }
        #region Object Methods

        public override string ToString()
        {
            String res = string.Empty;
            // The error line appears only when an error was set.
            if (Error != null)
                res += "Error: " + Due_ReflectionUtils.GetExtendedDescription(Error) + Due_StringUtils.ReturnNewLine;


            res += "Cancelled: " + Cancelled + Due_StringUtils.ReturnNewLine;
            res += "User State (" + typeof(T).Name + "): " + UserState + Due_StringUtils.ReturnNewLine;
            
            // The summary is appended after whatever the base ToString returns.
            return base.ToString() + res;

        }
        #endregion
    }
}
