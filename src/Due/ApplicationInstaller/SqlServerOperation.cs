namespace Due.ApplicationInstaller
{
    /// <summary>
    /// What the SQL Server workflow does with the "velrovel" instance.
    /// </summary>
    public enum SqlServerOperation
    {
        Install,
        Update,
    }
}
