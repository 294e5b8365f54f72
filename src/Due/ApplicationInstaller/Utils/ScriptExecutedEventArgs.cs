using System;

namespace Due.ApplicationInstaller.Utils
{
    /// <summary>
    /// Holds only the name of the script the event concerns.
    /// </summary>
    public class ScriptExecutedEventArgs : EventArgs
    {
        public string ScriptName { get; private set; }

        public ScriptExecutedEventArgs(string scriptName)
        {
            ScriptName = scriptName;
        }
    }
}
