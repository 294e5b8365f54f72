/*
 * Runs named periodic timers as a service and fans each tick out to the callbacks registered under
 * the same key. Each System.Threading.Timer is stored by key and receives that key as its state.
 * On a tick, OnTimer locks the instance and invokes each matching callback, passing the subsystem
 * itself. The public AddCallback needs an existing timer, while the AddTimer overload that takes a
 * callback registers it first and then creates the timer.
 */
using System;
using System.Collections.Generic;
using FenreTix.Classes.Services;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Scheduling
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_TimerSubSystem : MITEBEX_Service
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(MITEBEX_TimerSubSystem));

        /// <summary>
        /// Maps each key to its timer, which keeps the timer referenced and lets ExistsTimer test
        /// keys; Dictionary.Add throws on a repeated key.
        /// </summary>
        private readonly Dictionary<string, System.Threading.Timer> _timers = new Dictionary<string, System.Threading.Timer>();

        #region MITEBEX_Callback

        /// <summary>
        /// Pairs a callback with the key of the timer it listens to; OnTimer compares CodeString
        /// with the ticking key.
        /// </summary>
        private class MITEBEX_CallbackItem : MITEBEX_IHasCodeString
        {
            private readonly System.Threading.TimerCallback _callback;

            public MITEBEX_CallbackItem(System.Threading.TimerCallback callback, string key)
            {
                this._callback = callback;
                this.CodeString = key;
            }

            #region MITEBEX_IHasCodeString Membri di
            public string CodeString { get; set; }
            #endregion

            public System.Threading.TimerCallback Callback
            {
                get
                {
                    return this._callback;
                }
            }
        }

        #endregion

        /// <summary>
        /// All registered callbacks in order of addition; one key can have several entries, and a
        /// callback added twice runs twice per tick.
        /// </summary>
        private readonly List<MITEBEX_CallbackItem> _callbacks = new List<MITEBEX_CallbackItem>();

        public MITEBEX_TimerSubSystem(MITEBEX_IService parent)
            : base(parent)
        {
 
        }

        public override string Name
        {
            get { return "Timers subsystem"; }
        }
 
        /// <summary>
        /// skipTimerCheck lets AddTimer register a callback before its timer exists; the public
        /// overload passes false and so fails with code 734 for an unknown key.
        /// </summary>
        private void AddCallback(string key, System.Threading.TimerCallback callback, bool skipTimerCheck)
        {
            if (String.IsNullOrEmpty(key))
                throw new MITEBEX_ArgumentException(733, "Cannot attach a callback using an empty or null key", "key");

            if (!skipTimerCheck && !this._timers.ContainsKey(key))
                throw new MITEBEX_ArgumentException(734, "Cannot attach a callback to the given key '" + key + "' because a related timer doesn't exists", "key");

            #region DEBUG
            if (_log.IsDebugEnabled)
                _log.Debug("Adding callback '"+key+"' to " + callback);
            #endregion

            // Shares the instance lock with OnTimer, so an addition waits while a tick is being
            // dispatched.
            lock (this)
            {
                this._callbacks.Add(new MITEBEX_CallbackItem(callback, key));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread for each tick; because the whole dispatch holds the lock,
        /// ticks of different timers run one after another and a slow callback delays them all.
        /// </summary>
        private void OnTimer(object stateInfo)
        {
            lock (this)
            {
                // stateInfo is the key passed to the timer at creation, and it selects which
                // callbacks run.
                string key = MITEBEX_Utils.SafeCastToString(stateInfo);
                #region DEBUG
                if (_log.IsDebugEnabled)
                    _log.Debug("OnTimer for key '" + key);
                #endregion
                // A copy is enumerated: a callback may add another one (the lock lets its own
                // thread in), and that one runs from the next tick.
                foreach (MITEBEX_CallbackItem ci in this._callbacks.ToArray())
                {
                    if (ci.CodeString == key)
                    {
                        try
                        {
                            #region DEBUG
                            if (_log.IsDebugEnabled)
                                _log.Debug("OnTimer will execute callback '" + ci + "' for key '" + key + "'");
                            #endregion
                            // Callbacks receive the subsystem as their state argument, not the
                            // key.
                            ci.Callback(this);
                            #region DEBUG
                            if (_log.IsDebugEnabled)
                                _log.Debug("OnTimer has execute callback '" + ci + "' for key '" + key + "'");
                            #endregion
                        }
                        catch (Exception e)
                        {
                            #region LOGGING
                            // The exception is logged and swallowed, so the remaining callbacks
                            // for this tick still run.
                            _log.Error("OnTimer", e);
                            #endregion
                        }
                    }
                }
            }
        }

        public bool ExistsTimer(string key)
        {
            return this._timers.ContainsKey(key);
        }

        public void AddTimer(string key, TimeSpan dueTime, TimeSpan periodTime, System.Threading.TimerCallback callback)
        {
            // The callback is stored before the timer exists, so a key that already has a timer
            // is refused first; else the callback would stay registered on that timer.
            if (!String.IsNullOrEmpty(key) && this.ExistsTimer(key))
                throw new MITEBEX_ArgumentException(736, "Cannot generate a new timer using the key '" + key + "' because a timer with that key already exists", "key");
            // If the key is null or empty, AddCallback throws code 733 before anything is stored.
            this.AddCallback(key, callback, true);
            this.AddTimer(key, dueTime, periodTime);
        }

        public void AddTimer(string key, TimeSpan dueTime, TimeSpan periodTime)
        {
            if (String.IsNullOrEmpty(key))
                throw new MITEBEX_ArgumentException(735, "Cannot generate a new timer using an empty or null key", "key");

            #region DEBUG
            if (_log.IsDebugEnabled)
                _log.Debug("Adding timer '" + key + "' with due time="+dueTime+" and period time="+periodTime);
            #endregion

            // The spans are truncated to whole milliseconds as int; for example, 1.5 s due and 10
            // s period give 1500 and 10000. Per Timer rules, a due time of -1 never starts the
            // timer, and a period of -1 or 0 fires it once.
            this._timers.Add(key, new System.Threading.Timer(new System.Threading.TimerCallback(OnTimer), key, (int)dueTime.TotalMilliseconds, (int)periodTime.TotalMilliseconds));
        }

        /// <summary>
        /// The added callback runs from that timer's next tick onward.
        /// </summary>
        public void AddCallback(string key, System.Threading.TimerCallback callback)
        {
            this.AddCallback(key, callback, false);
        }
    }
}
