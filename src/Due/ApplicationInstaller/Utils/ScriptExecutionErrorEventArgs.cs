using System;

namespace Due.ApplicationInstaller.Utils
{
    /// <summary>
    /// Holds only the name of the script the event concerns.
    /// </summary>
    public class ScriptExecutionErrorEventArgs : EventArgs
    {
        public string ScriptName { get; private set; }

        public ScriptExecutionErrorEventArgs(string scriptName)
        {
            ScriptName = scriptName;
        }
    }
}
