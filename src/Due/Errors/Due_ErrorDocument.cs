namespace Due.Errors
{
    /// <summary>
    /// A file sent with an error report.
    /// </summary>
    public class Due_ErrorDocument
    {
        public string Name { get; set; }

        public byte[] Content { get; set; }

        public string Description { get; set; }
    }
}
