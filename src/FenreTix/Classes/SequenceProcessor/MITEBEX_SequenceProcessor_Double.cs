using System.Collections.Generic;

namespace FenreTix.Classes.SequenceProcessor
{
        #region MITEBEX_SequenceProcessor_Double
    /// <summary>
    /// Represents a SequenceProcessor class. This generic implementation allows
    /// to concatenate a fixed List<T> to a new one.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_SequenceProcessor_Double : List<double>, MITEBEX_ISequenceProcessor<double>
    {
        /// <summary>
        /// Gets the sequence processing function.
        /// </summary>
        private MITEBEX_SequenceProcessorDelegate<double> _outerProcessingFunction = null;

        /// <summary>
        /// Called once per element index; it receives this processor, the output list and the
        /// index, and must append its own results, because nothing is added on its behalf.
        /// </summary>
        public MITEBEX_SequenceProcessorDelegate<double> OuterProcessingFunction
        {
            get { return _outerProcessingFunction; }
            set { _outerProcessingFunction = value; }
        }

        /// <summary>
        /// Process the sequence passing an outer delegate
        /// </summary>
        /// <param name="src">the source List<T></param>
        /// <param name="oPF">the outer delegate</param>
        /// <returns>a new List<T></returns>
        public List<double> ProcessSequence(List<double> src, MITEBEX_SequenceProcessorDelegate<double> oPF)
        {
            // The delegate is stored and stays set for later calls without one.
            this.OuterProcessingFunction = oPF;
            return this.ProcessSequence(src);
        }

        /// <summary>
        /// Processes the source List<T> and return a new List<T>.
        /// </summary>
        /// <param name="src">the source List<T></param>
        /// <returns>a new List<T></returns>
        public List<double> ProcessSequence(List<double> src)
        {
            if (src == null)
                throw new Classes.Utils.MITEBEX_ArgumentException(689, "The source list cannot be null !");
            if (src.Count == 0)
                throw new Classes.Utils.MITEBEX_ArgumentException(690, "The source list cannot be empty !");

            // Contents are replaced, not appended, so each call works only on the latest input.
            this.Clear();
            for (int i = 0; i < src.Count; i++)
            {
                this.Add(src[i]);
            }

            return this.ProcessSequence();
        }

        /// <summary>
        /// Process the sequence passing an outer delegate
        /// </summary>
        /// <param name="src">the source array</param>
        /// <param name="oPF">the outer delegate</param>
        /// <returns>a new List<T></returns>
        public List<double> ProcessSequence(double[] src, MITEBEX_SequenceProcessorDelegate<double> oPF)
        {
            this.OuterProcessingFunction = oPF;
            return this.ProcessSequence(src);
        }

        /// <summary>
        /// Processes the source array and return a new List<T>.
        /// </summary>
        /// <param name="src">the source array</param>
        /// <returns>a new List<T></returns>
        public List<double> ProcessSequence(double[] src)
        {
            if (src == null)
                throw new Classes.Utils.MITEBEX_ArgumentException(691, "The source array cannot be null !");
            if (src.Length == 0)
                throw new Classes.Utils.MITEBEX_ArgumentException(692, "The source array cannot be empty !");

            // Same replace-then-process rule as the list overload.
            this.Clear();
            for(int i=0; i<src.Length; i++)
            {
                this.Add(src[i]);
            }

            return this.ProcessSequence();
        }

        /// <summary>
        /// Processes the sequence using the OuterProcessingFunction delegate.
        /// </summary>
        /// <returns>a new List<T></returns>
        public List<double> ProcessSequence()
        {
            // The flag is set before the delegate check, so a missing delegate throws with
            // IsWorking still true; an exception from a handler or the delegate also leaves it
            // true.
            this.isWorking = true;
            if (this.OuterProcessingFunction == null)
                throw new Classes.Utils.MITEBEX_InvalidOperationException(693, "An outer processing function was not specified !");

            // An index of -1 with a null output list marks the sequence-level start event.
            if (this.ProcessingSequenceStarted != null)
                this.ProcessingSequenceStarted(this, new MITEBEX_SequenceProcessorEventArgs<double>(this, null, -1));

            // A new list on each run, so the caller owns the result and it is not shared with this
            // processor.
            List<double> processedList = new List<double>();

            // Count is re-read every iteration, so a delegate that adds or removes items from this
            // processor changes how many indexes run.
            for (int index = 0; index < this.Count; index++)
            {
                if (this.ProcessingItemStarted != null)
                    this.ProcessingItemStarted(this, new MITEBEX_SequenceProcessorEventArgs<double>(this, processedList, index));

                this.OuterProcessingFunction(this, processedList, index);

                if (this.ProcessingItemFinished != null)
                    this.ProcessingItemFinished(this, new MITEBEX_SequenceProcessorEventArgs<double>(this, processedList, index));
            }

            // Cleared before the finished event, so handlers already see IsWorking as false.
            this.isWorking = false;
            if (this.ProcessingSequenceFinished != null)
                this.ProcessingSequenceFinished(this, new MITEBEX_SequenceProcessorEventArgs<double>(this, processedList, -1));

            return processedList;
        }

        /// <summary>
        /// Triggered on sequence processing started.
        /// </summary>
        public event MITEBEX_SequenceProcessorEventHandler<double> ProcessingSequenceStarted;

        /// <summary>
        /// Triggered on sequence processing ended.
        /// </summary>
        public event MITEBEX_SequenceProcessorEventHandler<double> ProcessingSequenceFinished;

        /// <summary>
        /// Triggered on item processing started.
        /// </summary>
        public event MITEBEX_SequenceProcessorEventHandler<double> ProcessingItemStarted;

        /// <summary>
        /// Triggered on item processing ended.
        /// </summary>
        public event MITEBEX_SequenceProcessorEventHandler<double> ProcessingItemFinished;
        #region MITEBEX_IIsWorking Membri di

        private bool isWorking = false;

        public bool IsWorking
        {
            get { return this.GetWorkingState(); }
        }

        public bool GetWorkingState()
        {
            return this.isWorking;
        }

        #endregion
    }
        #endregion

}
