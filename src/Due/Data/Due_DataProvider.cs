/*
 * Abstract data manager whose subclasses return a DataTable built from a dictionary of named
 * parameter values.
 */
using System.Collections.Generic;
using Due.Sys;
using Due.Events;
using Due.Data;
using System.Data;
using FenreTix.Classes.Utils; 
using System.Collections;
using log4net;
using System.Runtime.InteropServices;

namespace Due.Data
{
    [ComVisible(true)]
    public abstract class Due_DataProvider : Due_BaseDataManager
    {
        public abstract DataTable GetData(IDictionary<string, object> parameters);
    }
}
