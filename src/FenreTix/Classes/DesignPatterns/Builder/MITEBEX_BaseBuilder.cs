/*
 * Runs a one-at-a-time build: Start asks the subclass for a new instance and refuses while one is
 * in progress, and End hands that instance back and empties the slot. A call made out of order
 * throws InvalidOperationException.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Builder
{
    [ComVisible(true)]
    public abstract class MITEBEX_BaseBuilder<OutputType> : MITEBEX_IBuilder<OutputType>
        where OutputType : class
    {
        protected OutputType _currentInstance = default(OutputType);
        protected abstract OutputType GetNewInstance();

        public void Start(Hashtable startParameters)
        {
            CheckNotInstance("start the creation of a new instance of type " + typeof(OutputType).FullName);
            // If GetNewInstance returns null, the builder still counts as not started, so End
            // throws and another Start is allowed.
            _currentInstance = GetNewInstance();
        }

        public OutputType End()
        {
            CheckInstance("end the creation of an instance of type " + typeof(OutputType).FullName);
            OutputType retval = _currentInstance;
            // Resetting the slot here is what lets the next Start pass CheckNotInstance.
            _currentInstance = default(OutputType);
            return retval;
        }

        protected void CheckInstance(string context)
        {
            if (_currentInstance == null)
            {
                throw new InvalidOperationException("Cannot " + context + " because the creation has never started");
            }
        }

        protected void CheckNotInstance(string context)
        {
            if (_currentInstance != null)
            {
                throw new InvalidOperationException("Cannot " + context + " because the previous process is not ended yet");
            }
        }


    }
}
