namespace Due.ApplicationInfo
{
    /// <summary>
    /// A SQL command that the upgrade server sends to fix the databases of an instance.
    /// </summary>
    public class UpgradeCommand
    {
        public int Id { get; set; }

        public string CommandText { get; set; }
    }
}
