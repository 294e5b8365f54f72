using System;

namespace DueApplicationInstaller.Due.ApplicationInstaller
{
    /// <summary>
    /// The company database cannot be reached with the configured connection parameters.
    /// </summary>
    public class NoConnectionException : Exception
    {
        public NoConnectionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
