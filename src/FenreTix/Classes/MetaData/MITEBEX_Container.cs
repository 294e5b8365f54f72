using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.MetaData
{
    /// <summary>
    /// Holds one object and counts how often it is assigned and requested
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_Container<T>
    {
        protected T _objectInstance;

        public MITEBEX_Container()
        {
            AllocationDateTime = DateTime.Now;
        }

        public MITEBEX_Container(T obj)
            : this()
        {
            SetObject(obj);
        }

        public DateTime AllocationDateTime { get; set; }

        public DateTime LastAssignmentDateTime { get; set; }

        public int AssignmentsCounter { get; set; }

        public int RequestsCounter { get; set; }

        public void SetObject(T obj)
        {
            _objectInstance = obj;
            LastAssignmentDateTime = DateTime.Now;
            AssignmentsCounter++;
        }

        public T GetObject()
        {
            RequestsCounter++;
            return _objectInstance;
        }
    }
}
