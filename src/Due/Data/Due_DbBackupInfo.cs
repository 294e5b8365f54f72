namespace Due.Data
{
    /// <summary>
    /// A database backed up and the file of its backup.
    /// </summary>
    public class Due_DbBackupInfo
    {
        public string DbName { get; set; }

        public string BackupFileName { get; set; }
    }
}
