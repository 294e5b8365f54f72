/*
 * Event arguments that carry a single typed value, with fixed subclasses for int, string and Keys
 * values.
 */
using System.Collections;
using Due.Sys;
using Due.Utils;
using System.Runtime.InteropServices;

namespace Due.Events
{
    [ComVisible(true)] 
    public class Due_ValueEventArgs<T> : Due_EventArgs, Due_IHasValueGet<T>
    {
        #region Constructors

        /// <summary>
        /// The cast gives the null a type, so the base constructor taking a Hashtable is the one
        /// called.
        /// </summary>
        public Due_ValueEventArgs(T val) : base((Hashtable)null)
        {
            this.Value = val;
        }
        #endregion

        #region public members

        /// <summary>
        /// The setter is protected, so subclasses can replace the value after construction.
        /// </summary>
        public T Value { get; protected set; }
        #endregion
    }
    /// <summary>
    /// Evento di una event args di un valore intero
    /// </summary>
    [ComVisible(true)] 
    public class Due_IntValueEventArgs : Due_ValueEventArgs<int>
    {
        public Due_IntValueEventArgs(int val) : base(val)
        {
        }
    }
    /// <summary>
    /// Evento di una ecent args di tipo stringa
    /// </summary>
    [ComVisible(true)] 
    public class Due_StringValueEventArgs : Due_ValueEventArgs<string>
    {
        public Due_StringValueEventArgs(string val) : base(val)
        {
        }
    }
    /// <summary>
    /// Fixes T to System.Windows.Forms.Keys for keyboard events.
    /// </summary>
    [ComVisible(true)] 
    public class Due_KeysValueEventArgs : Due_ValueEventArgs<System.Windows.Forms.Keys>
    {
        public Due_KeysValueEventArgs(System.Windows.Forms.Keys val)
            : base(val)
        {
        }
    }
}
