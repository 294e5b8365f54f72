using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DataSource
{
    /// <summary>
    /// Describes a <c>MITEBEX_DALBulkDataCopier</c> result.
    /// </summary>
    [ComVisible(true)]
    public sealed class MITEBEX_DALBulkDataCopierResult
    {
        /// <summary>
        /// Pass a null error for a successful copy; IsCorrectlyCopied depends on that.
        /// </summary>
        public MITEBEX_DALBulkDataCopierResult(MITEBEX_ICode code, Exception error)
        {
            this.Code = code;
            this.Error = error;
        }

        /// <summary>
        /// Tells the code of the item to which this result refers to.
        /// </summary>

        public MITEBEX_ICode Code { get; private set; }
        /// <summary>
        /// Tells the error occurred duting the copy operation for the data with <c>Code</code>. This value will be <c>null</c> if the copy operation is successful.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Tells whether the copy operation for the data with <c>Code</code> is successful or not. This method is just a convenience method, because it is the same as checking for <c>Error == null</c>.
        /// </summary>
        public bool IsCorrectlyCopied { get { return this.Error == null; } }
    }
}
