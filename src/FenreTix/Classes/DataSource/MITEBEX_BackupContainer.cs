/*
 * Pairs a backup descriptor with the backup's data object. The data object is either passed in by
 * the caller or loaded through the data source's LoadBackupData method using the backup code.
 */
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public class MITEBEX_BackupContainer : MITEBEX_Container<object>, MITEBEX_IBackupContainer
    {
        //Members
        public MITEBEX_IBackupDescriptor Descriptor { get; set; }

        //CTORS
        public MITEBEX_BackupContainer(MITEBEX_IBackupCode backupKey, System.DateTime dt, long size,  MITEBEX_IDAL ds)
        {
            Descriptor = new MITEBEX_BackupDescriptor(backupKey, dt, size, ds);
            // Loads the data with the same backupKey and ds that were given to the descriptor
            // above, and only after Descriptor has been set.
            SetObject(ds.LoadBackupData(backupKey));
        }
        /// <summary>
        /// The data object is passed in directly, so nothing is loaded through ds.
        /// </summary>
        public MITEBEX_BackupContainer(MITEBEX_IBackupCode backupKey, System.DateTime dt, long size, MITEBEX_IDAL ds, object ogg): base(ogg)
        {
            Descriptor = new MITEBEX_BackupDescriptor(backupKey, dt, size, ds);
        }
        public MITEBEX_BackupContainer(MITEBEX_IBackupDescriptor descriptor, object ogg): base(ogg)
        {
            if (descriptor == null)
            {
                // The two null checks use different codes, 1006 and 1007, so it is clear which
                // constructor failed.
                throw new MITEBEX_ArgumentNullException(1006, "descriptor", "Unable to create a new backup container without a valid backup descriptor");
            }

            Descriptor = descriptor;
        }
        public MITEBEX_BackupContainer(MITEBEX_IBackupDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new MITEBEX_ArgumentNullException(1007, "descriptor", "Unable to create a new backup container without a valid backup descriptor");
            }

            Descriptor = descriptor;
            MITEBEX_IDAL ds = descriptor.Source;

            // Without a data source the data cannot be loaded, so this throws code 1008 before
            // SetObject is reached, with Descriptor already assigned.
            if (ds == null)
            {
                throw new MITEBEX_Exception(1008, "Unable to create a new backup container without a valid datasource inside the given backup descriptor");
            }

            SetObject( ds.LoadBackupData(descriptor.Code) );
        }
    }
}
