/*
 * Holds the facts about one backup (its code, when it was taken, its size in bytes and the data
 * source holding it) as values fixed by the constructor, since every setter is private; ToString
 * joins them into one line for logs and messages.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;

namespace FenreTix.Classes.DataSource
{
    [ComVisible(true)]
    public class MITEBEX_BackupDescriptor : MITEBEX_IBackupDescriptor
    {
        public MITEBEX_BackupDescriptor(MITEBEX_IBackupCode code, DateTime date, long size, MITEBEX_IDAL source)
        {
            Code = code;
            Date = date;
            Size = size;
            Source = source;
        }

        public MITEBEX_IBackupCode Code { get; private set; }

        public DateTime Date { get; private set; }

        public long Size { get; private set; }

        public MITEBEX_IDAL Source { get; private set; }

        public override string ToString()
        {
            return "Backup '" + Code + "' (" + Date + ", " + Size + " bytes)";
        }
    }
}
