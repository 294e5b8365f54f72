/*
 * Copies every item of one data access layer into another, key by key, and reports one outcome per
 * key. BulkCopy takes the key list from the source and hands each key to the overridable CopyItem,
 * which loads the item from the source and saves it to the destination under the same key, save
 * mode and identity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using log4net;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public class MITEBEX_DALBulkDataCopier
    {
        #region Static Fields

        private static readonly ILog _log = LogManager.GetLogger(typeof (MITEBEX_DALBulkDataCopier));

        #endregion

        public ReadOnlyCollection<MITEBEX_DALBulkDataCopierResult> BulkCopy(MITEBEX_IDAL sourceDAL,
            MITEBEX_IDAL destinationDAL, MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity,
            bool continuesOnError, bool throwsOnError)
        {
            var ret = new List<MITEBEX_DALBulkDataCopierResult>();

            //Copy all filtered items
            MITEBEX_ICode[] codes = sourceDAL.GetAllKeys();
            foreach (MITEBEX_ICode code in codes)
            {
                try
                {
                    CopyItem(sourceDAL, code, destinationDAL, saveMode, identity);
                    // A null exception in the result marks a key copied without error.
                    ret.Add(new MITEBEX_DALBulkDataCopierResult(code, null));
                }
                catch (Exception ex)
                {
                    // The failure is recorded before deciding what to do. When continuesOnError is
                    // true the error is only logged and the loop goes on, so throwsOnError is then
                    // ignored.
                    ret.Add(new MITEBEX_DALBulkDataCopierResult(code, ex));
                    if (!continuesOnError)
                    {
                        // When stopping, a rethrow discards every result gathered so far.
                        // Otherwise the loop breaks and the caller gets a partial list whose last
                        // entry is the failed key.
                        if (throwsOnError)
                        {
                            throw;
                        }
                        break;
                    }
                    //Log the exception and continue the for loop
                    _log.Error("BulkCopy", ex);
                }
            }
            // An empty key list yields an empty collection.
            return new ReadOnlyCollection<MITEBEX_DALBulkDataCopierResult>(ret);
        }

        /// <summary>
        /// Copy the item
        /// <param name="sourceDAL"></param>
        /// <param name="code"></param>
        /// <param name="destinationDAL"></param>
        /// <param name="saveMode"></param>
        /// <param name="identity"></param>
        /// </summary>
        protected virtual void CopyItem(MITEBEX_IDAL sourceDAL, MITEBEX_ICode code, MITEBEX_IDAL destinationDAL,
            MITEBEX_DataSourceSaveMode saveMode, MITEBEX_IIdentityProfile identity)
        {
            var node = sourceDAL.LoadData(code, identity);
            destinationDAL.SaveData(node, code, saveMode, identity);
        }
    }
}
