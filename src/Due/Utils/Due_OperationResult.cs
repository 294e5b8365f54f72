#region using

using System;
using Due.Sys;
using System.Runtime.InteropServices;

#endregion

namespace Due.Utils
{
    /// <summary>
    /// Risultato di una qualsiasi operazione effettuata da uno o più componenti
    /// </summary>
    [ComVisible(true)] 
    public class Due_OperationResult : EventArgs, Due_ISuccess, Due_IDiagnosable
    {
        /// <summary>
        /// Defaults to false, so a new result reports failure until Success is set.
        /// </summary>
        private bool _res;
        /// <summary>
        /// Ritorna il risultato dell'operazione
        /// </summary>
        public virtual bool Success
        {
            get { return _res; }
            set { _res = value; }
        }

        private Due_ErrorDescriptor _error = null;
        /// <summary>
        /// Ritorna il descrittore dell'errore, null se non ci sono errori
        /// </summary>
        public Due_ErrorDescriptor Error
        {
            get { return _error; }
            set { _error = value; }
        }

        #region Object Methods
        public override String ToString()
        {
            // The default text is the Advanced form.
            return ToString(Due_UXMode.Advanced);
        }

        #endregion

        #region IConvertible Members
        public String ToString(Due_UXMode uxMode)
        {
            // Success wins even when Error is set. A failure with no Error gives KO (Simple) or
            // Error (Advanced). With an Error, it gives its ShortDescription (Simple) or full text
            // (Advanced).
            if (Success)
                return Due_StringUtils.OK;

            if (Error == null)
                return uxMode == Due_UXMode.Simple ? Due_StringUtils.KO : Due_StringUtils.Error;

            return uxMode == Due_UXMode.Simple ? Error.ShortDescription : Error.ToString();
        }

        #endregion

        #region IDiagnosable members

        /// <summary>
        /// Ritorna la lista dei report di errore dell'operazione
        /// </summary>
        /// <returns></returns>
        public virtual Due_DiagnosysDescriptorsList GetDiagnostics()
        {
            var res = new Due_DiagnosysDescriptorsList();

            // There is always one global entry. A second entry with the error details is added
            // only when Error is set.
            res.Add(new Due_DiagnosysDescriptor(this, "Global result", string.Empty, Success ? Due_DiagnosysResult.Successed : Due_DiagnosysResult.Failed));
            if (Error != null)
                res.Add(new Due_DiagnosysDescriptor(this, "Error details", string.Empty, Due_DiagnosysResult.Failed, Error.ToString()));

            return res;
        }
        #endregion

    }
}
