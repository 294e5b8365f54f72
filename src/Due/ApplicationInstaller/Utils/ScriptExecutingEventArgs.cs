using System;

namespace Due.ApplicationInstaller.Utils
{
    /// <summary>
    /// Holds only the name of the script the event concerns.
    /// </summary>
    public class ScriptExecutingEventArgs : EventArgs
    {
        public string ScriptName { get; private set; }

        public ScriptExecutingEventArgs(string scriptName)
        {
            ScriptName = scriptName;
        }
    }
}
