using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Due.Events
{
    /// <summary>
    /// Event arguments carrying a table of information; a text given alone is kept as Info["info"].
    /// </summary>
    [ComVisible(true)]
    public class Due_EventArgs : EventArgs
    {
        public Due_EventArgs(string info) : this(new Hashtable())
        {
            Info["info"] = info;
        }

        public Due_EventArgs(Hashtable info)
        {
            Info = info ?? new Hashtable();
        }

        public Hashtable Info { get; private set; }
    }
}
