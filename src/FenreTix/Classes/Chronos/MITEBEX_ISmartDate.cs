using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Chronos
{
    /// <summary>
    /// A mutable timestamp, readable as a DateTime, as ticks or as text.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_ISmartDate
    {
        DateTime Date { get; set; }
        String DateString { get; }
        Int64 DateTicks { get; set; }
        DateTime getDate();
        Int64 getDateTicks();
        bool setDate(Int64 n);
        bool setDate(DateTime n);
    }
}
