using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Trace;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// Holds one object; stamps when the container was allocated and when the object was last
    /// assigned and last read, and counts the assignments and the reads.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_Container<T> : MITEBEX_TrackingHandler
    {
        protected T _objectInstance;

        public MITEBEX_Container()
        {
        }

        public MITEBEX_Container(T ogg)
        {
            SetObject(ogg);
        }

        /// <summary>
        /// Every read is counted.
        /// </summary>
        public T GetObject()
        {
            RequestsCounter++;
            LastRequestDateTime = DateTime.Now;
            return _objectInstance;
        }

        public void SetObject(T ogg)
        {
            _objectInstance = ogg;
            LastAssignmentDateTime = DateTime.Now;
            AssignmentsCounter++;
        }
    }
}
