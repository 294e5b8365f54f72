using System;

namespace FenreTix.Classes.Trace
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public abstract class MITEBEX_TrackingHandler : MITEBEX_ITrackingHandler
    {
        /// <summary>
        /// Dates start at DateTime.MinValue to mean "never". Until a subclass sets
        /// LastRequestDateTime, LastRequestElapsedTime reports the whole span since year 1.
        /// </summary>
        protected MITEBEX_TrackingHandler()
        {
            AllocationDateTime = DateTime.Now;
            RequestsCounter = 0;
            AssignmentsCounter = 0;
            LastRequestDateTime = DateTime.MinValue;
            LastAssignmentDateTime = DateTime.MinValue;
        }

        #region MITEBEX_ITrackingHandler Members

        /// <summary>
        /// Get the elapsed time since the last request
        /// </summary>
        public TimeSpan LastRequestElapsedTime
        {
            // This is worked out from local DateTime.Now on every read, so two reads differ and a
            // clock change shifts the result.
            get
            {
                return (DateTime.Now - LastRequestDateTime);
            }
        }

        /// <summary>
        /// Get the elapsed time since the allocation time
        /// </summary>
        public TimeSpan LifeTime
        {
            get
            {
                return (DateTime.Now - AllocationDateTime);
            }
        }

        /// <summary>
        /// Gets the allocation date time
        /// </summary>
        public DateTime AllocationDateTime { get; protected set; }

        /// <summary>
        /// Gets last assignment date time
        /// </summary>
        public DateTime LastAssignmentDateTime { get; protected set; }

        /// <summary>
        /// Gets last request date time
        /// </summary>
        public DateTime LastRequestDateTime { get; protected set; }

        /// <summary>
        /// Gets the assignments counter
        /// </summary>
        public int AssignmentsCounter { get; protected set; }

        /// <summary>
        /// Gets the requests counter
        /// </summary>
        public int RequestsCounter { get; protected set; }

        /// <summary>
        /// String representation of the tracking info
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // LifeTime and LastRequestElapsedTime are evaluated while the text is built, so the
            // output is a snapshot of that moment. Dates use the current culture format.
            System.Text.StringBuilder buff = new System.Text.StringBuilder();

            buff.Append("Allocation DateTime = ");
            buff.AppendLine(AllocationDateTime.ToString());

            buff.Append("Life Time = ");
            buff.AppendLine(LifeTime.ToString());

            buff.Append("Last Assignment DateTime = ");
            buff.AppendLine(LastAssignmentDateTime.ToString());

            buff.Append("Last Request Elapsed Time = ");
            buff.AppendLine(LastRequestElapsedTime.ToString());

            buff.Append("Assignments Counter = ");
            buff.AppendLine(AssignmentsCounter.ToString());

            buff.Append("Requests Counter = ");
            buff.AppendLine(RequestsCounter.ToString());

            return buff.ToString();
        }

        #endregion
    }
}
