using System;

namespace Due.Errors
{
    /// <summary>
    /// What support answers to an error report.
    /// </summary>
    public class Due_ErrorSolution : EventArgs
    {
        public string Description { get; set; }
    }
}
