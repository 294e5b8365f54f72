using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// Holds one object; stamps when the container was allocated and when the object was last
    /// assigned, and counts the assignments and the reads.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_Container<T>
    {
        protected T _objectInstance;

        public MITEBEX_Container()
        {
            AllocationDateTime = DateTime.Now;
            LastAssignmentDateTime = AllocationDateTime;
        }

        public MITEBEX_Container(T ogg)
            : this()
        {
            SetObject(ogg);
        }

        public DateTime AllocationDateTime { get; protected set; }

        public DateTime LastAssignmentDateTime { get; protected set; }

        public int AssignmentsCounter { get; protected set; }

        public int RequestsCounter { get; protected set; }

        /// <summary>
        /// Every read is counted.
        /// </summary>
        public T GetObject()
        {
            RequestsCounter++;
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
