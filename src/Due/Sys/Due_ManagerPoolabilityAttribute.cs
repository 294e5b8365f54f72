/*
 * Attribute that marks whether a manager type may be pooled; the flag is set once, in the
 * constructor.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Utils; 

namespace Due.Sys
{
    [ComVisible(true)]
    public class Due_ManagerPoolabilityAttribute : Attribute
    {
        public bool IsPoolable { get; private set; }
        public Due_ManagerPoolabilityAttribute(bool isPoolable)
        {
            IsPoolable = isPoolable;
        }
    }
}
