/*
 * Holds a processed amount and a total as doubles, with no checks.
 */
namespace Due.Sys
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Due_ProgressionState
    {
        public double Processed { get; set; }
        public double Total { get; set; }
    }
}
