using System;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Utils;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Chronos
{
    /// <summary>
    /// InstanceBase MITEBEX_SmartDate 
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_SmartDate : MITEBEX_ISmartDate, MITEBEX_IResettable
    {
        //campi
        protected long dateTicks;
        bool editableBySetMethods = true;

        //costruttori
        public MITEBEX_SmartDate(bool ebm) //if ebm = editable by methods set if true not otherwise
        {
            // Reset first so the date defaults to now before any explicit value is applied.
            this.Reset();

            // The editability flag is set last, after the initial date has been applied.
            this.editableBySetMethods = ebm;
        }

        public MITEBEX_SmartDate(bool ebm, long t) //if ebm = editable by methods set if true not otherwise
        {
            this.Reset();

            this.setDate(t);

            this.editableBySetMethods = ebm;
        }

        public MITEBEX_SmartDate(bool ebm, DateTime d) //if ebm = editable by methods set if true not otherwise
        {
            this.Reset();

            this.setDate(d);

            this.editableBySetMethods = ebm;
        }

        //proprietà
        public DateTime Date
        {
            get { return this.getDate(); }
            set { this.setDate(value); }
        }

        public String DateString
        {
            get { return this.Date.ToString(); }
        }

        public Int64 DateTicks
        {
            get { return this.getDateTicks(); }
            set { this.setDate(value); }
        }

        //methods  

        public DateTime getDate()
        {
            // Stored ticks become a DateTime of unspecified kind.
            return new DateTime(this.dateTicks);
        }

        public Int64 getDateTicks()
        {
            return this.dateTicks;
        }

        public bool setDate(Int64 n)
        {
            // A date built as not editable keeps its value: the set methods refuse it.
            if (!this.editableBySetMethods) { return false; }

            // The fallback to the current ticks applies when the value cannot be converted safely.
            this.dateTicks = Utils.MITEBEX_Utils.SafeCastToLong(n, DateTime.Now.Ticks);

            return true;
        }

        public bool setDate(DateTime n)
        {
            if (!this.editableBySetMethods) { return false; }

            this.dateTicks = n.Ticks;

            return true;
        }

        public virtual void Reset()
        {
            this.dateTicks = DateTime.Now.Ticks;
        }
    }
}
