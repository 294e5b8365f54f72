/*
 * Searches a tree of services for the first one that satisfies a predicate, beginning with the
 * given service. The code and type overloads turn their argument into a predicate through a
 * descriptor's Match. The predicate overload resets the counters and starts an upward search: it
 * tests the start node, climbs Parent links to the root, then searches downward depth-first
 * through GetAttachedServices. Every visit and every climb step passes through CanContinue, which
 * counts steps and measures elapsed time against MaxSteps and MaxSearchTimeMilliseconds. Steps and
 * SearchStartTime are instance state, reset at the start of each search.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using log4net;

namespace FenreTix.Classes.Services
{
    /// <summary>
    /// Class which implements a sort of recursion algorithm in order to search a service.
    /// <para/>
    /// Remember that the search will start from the given <see cref="MITEBEX_IService"/>. In other words, the given <see cref="MITEBEX_IService"/>
    /// will be included in the search scope.
    /// </summary>
    [ComVisible(true)]
    public sealed class MITEBEX_ServiceFinder
    {
        #region Logging
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_ServiceFinder));
        #endregion

        /// <summary>
        /// Up is used only once per search: the first call climbs to the root, and everything after
        /// that runs Down.
        /// </summary>
        private enum SearchDirection
        {
            Up,
            Down
        }

        public DateTime SearchStartTime { get; private set; }

        /// <summary>
        /// Read only. Contains the elapsed milliseconds since the beginning of the search process
        /// </summary>
        public double SearchTimeMilliseconds { get; private set; }

        public double MaxSearchTimeMilliseconds { get; set; }

        public int MaxSteps { get; set; }

        /// <summary>
        /// Read only. Contains the number of iterations that have already done
        /// </summary>
        public int Steps { get; private set; }

        public MITEBEX_ServiceFinder()
        {
            // A limit of zero or less disables that check in CanContinue.
            this.MaxSearchTimeMilliseconds = 100000; //no more than 100 seconds
            this.MaxSteps = 100; //no more than 100 search steps
            this.SearchStartTime = DateTime.Now;
        }

        /// <summary>
        /// Find a service given its type assembly qualified name. Relationships can be searched both upwards and downwards.
        /// This method keep track of search time and number of iteration and stops when some limits are exceeds.
        /// </summary>
        public MITEBEX_IService FindService(MITEBEX_IService current, string codeValue)
        {
            // The cast to MITEBEX_ICode selects the code overload instead of calling this string
            // overload again.
            return FindService(current, (MITEBEX_ICode)new MITEBEX_StringCode(codeValue));
        }

        public MITEBEX_IService FindService(MITEBEX_IService current, MITEBEX_ICode code)
        {
            if (current == null)
                return null;

            if (code == null)
                return null;

            MITEBEX_ServiceSubSystemIdentifierDescriptor descriptor = new MITEBEX_ServiceSubSystemIdentifierDescriptor();
            descriptor.ServiceIdentifier = code.Value;
            descriptor.ServiceIdentifierType = MITEBEX_ServiceSubSystemIdentifierType.CodeValue;
            // The descriptor matches services by code value. The type overload matches by
            // assignable class, using the assembly qualified name.
            return FindService(current, descriptor.Match);
        }

        public MITEBEX_IService FindService(MITEBEX_IService current, Type t)
        {
            if (current == null)
                return null;

            if (t == null)
                return null;

            MITEBEX_ServiceSubSystemIdentifierDescriptor descriptor = new MITEBEX_ServiceSubSystemIdentifierDescriptor();
            descriptor.ServiceIdentifier = t.AssemblyQualifiedName;
            descriptor.ServiceIdentifierType = MITEBEX_ServiceSubSystemIdentifierType.AssignableClassAssemblyQualifiedName;

            return FindService(current, descriptor.Match);
        }

        public MITEBEX_IService FindService(MITEBEX_IService current, Predicate<MITEBEX_IService> match)
        {
            // The counters are reset before the null checks, so even an aborted call clears the
            // previous search's Steps and start time.
            this.Steps = 0;
            this.SearchStartTime = DateTime.Now;

            if (current == null)
                return null;

            if (match == null)
                return null;

            return FindService(current, match, SearchDirection.Up);
        }

        private MITEBEX_IService FindService(MITEBEX_IService current, Predicate<MITEBEX_IService> match, SearchDirection direction)
        {
            if (current == null)
                return null;

            if (match == null)
                return null;

            // Each visited node costs one step. With MaxSteps at 100, the 101st call sees Steps
            // equal to 101, logs an error and returns null.
            if (!CanContinue())
                return null;

            MITEBEX_IService ret = SearchThis(current, match);
            if (ret != null)
                return ret;

            switch (direction)
            {
                case SearchDirection.Up:
                    return SearchUp(current, match);
                case SearchDirection.Down:
                    return SearchDown(current, match);
                default:
                    if (_log.IsErrorEnabled)
                        _log.Error("Invalid search direction. Unable to retrieve the requested Service with match '" + match + "'");
                    return null;
            }
        }

        private bool CanContinue()
        {
            // The step is counted before the limits are checked, so the failing call itself also
            // increments Steps.
            Steps++;
            if (Steps > MaxSteps && MaxSteps > 0)
            {
                if (_log.IsErrorEnabled)
                    _log.Error(this.GetType().Name + ": Exceeded " + "maximum number of steps " + MaxSteps.ToString());
                return false;
            }

            // Elapsed time is measured from SearchStartTime, so a finder that never reached the
            // predicate overload measures time since its construction.
            TimeSpan searchTime = DateTime.Now - SearchStartTime;
            SearchTimeMilliseconds = searchTime.TotalMilliseconds;
            if (SearchTimeMilliseconds >= MaxSearchTimeMilliseconds && MaxSearchTimeMilliseconds > 0)
            {
                if (_log.IsErrorEnabled)
                    _log.Error(this.GetType().Name + ": Exceeded maximum search time of " + MaxSearchTimeMilliseconds + "ms");
                return false;
            }

            return true;
        }

        private MITEBEX_IService SearchUp(MITEBEX_IService current, Predicate<MITEBEX_IService> match)
        {
            MITEBEX_IService currParent = current;
            // Each climb step costs one step. Starting three levels deep, the first check uses
            // step 1, the climb uses steps 2 to 4, and the root's visit uses step 5. If a limit is
            // hit while climbing, the next FindService call fails the same check and returns null.
            while (currParent.Parent != null && CanContinue())
                currParent = currParent.Parent;

            return FindService(currParent, match, SearchDirection.Down);
        }

        private MITEBEX_IService SearchThis(MITEBEX_IService current, Predicate<MITEBEX_IService> match)
        {
            if (match(current))
            {
                return current;
            }
            else
            {
                return null;
            }
        }

        private MITEBEX_IService SearchDown(MITEBEX_IService current, Predicate<MITEBEX_IService> match)
        {
            // Children are tried in enumeration order and each subtree is explored fully before
            // the next sibling, so the first match in depth-first order wins.
            foreach (MITEBEX_IService it in current.GetAttachedServices())
            {
                MITEBEX_IService ret = SearchThis(it, match);
                if (ret != null)
                    return ret;

                ret = FindService(it, match, SearchDirection.Down);
                if (ret != null)
                    return ret;
            }

            return null;
        }
    }
}
