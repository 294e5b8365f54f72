#region using

using System;
using Due.Utils;
using System.Runtime.InteropServices;

#endregion

namespace Due.Sys
{
    /// <summary>
    /// Fabbrica astratta generica
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [ComVisible(true)] 
    public abstract class Due_AbstractFactory<T>:
        Due_GenericAbstractFactory<String,T>
        where T : class
    {
    }
}
