#region using

using Due.Utils;
using System;
using Due;
using System.Runtime.InteropServices;

#endregion

namespace Due.Sys
{ 
    /// <summary>
    /// Builds one instance at a time: Start, then End. Calling either out of order throws
    /// InvalidOperationException.
    /// </summary>
    [ComVisible(true)] 
    public abstract class Due_BaseBuilder<ReturnType>:
        Due_IBuilder<ReturnType>
        where ReturnType : class
    {
        protected Due_BaseBuilder()
        {
        }
        #region protected properties
        /// <summary>
        /// Istanza corrente
        /// </summary>
        protected ReturnType CurrentInstance { get; private set; }
        #endregion

        #region Abstract methods

        /// <summary>
        /// Ritorna una nuova istanza di B... è una classe
        /// di primaria importanza
        /// </summary>
        /// <returns></returns>
        protected abstract ReturnType GetNewInstance();
        #endregion

        #region IBuilder<B> Members

        /// <summary>
        /// Inizia la costruzione del dato
        /// </summary>
        public void Start()
        {
            // Calling Start twice without End throws, so an unfinished instance is never silently
            // replaced.
            if (CurrentInstance != null)
                throw new InvalidOperationException("Builder already started");

            CurrentInstance = GetNewInstance();
        }


        /// <summary>
        /// Termina la costruzione del dato
        /// </summary>
        /// <returns></returns>
        public ReturnType End()
        {
            if (CurrentInstance == null)
                throw new InvalidOperationException("Builder not yet started");

            var res = CurrentInstance;
            // Cleared before returning so the builder can be started again and End cannot hand out
            // the same instance twice.
            CurrentInstance = null;
            return res;
        }

        #endregion
    }
}
