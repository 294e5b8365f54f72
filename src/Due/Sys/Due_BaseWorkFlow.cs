/*
 * Base for workflows run once per call with a Hashtable of parameters. Execute rejects null
 * parameters, stores them in a field that subclasses read through Parameters, runs
 * CheckEnvironment, which calls InternalCheckEnvironment, and only then calls InternalExecute. The
 * On* helpers raise the Info, Warning, Error and UserActionRequested delegates with a numeric code
 * so subclasses can report progress or ask the user.
 */
#region using

using Due.Sys;
using Due.Utils;
using Due;
using System;
using Due.Events;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Principal;

#endregion

namespace Due.Sys
{ 
    [ComVisible(true)] 
    public abstract class Due_BaseWorkFlow : Due_BaseManager, Due_ICommand<Hashtable>
    {
        #region internal members

        private static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Due_BaseWorkFlow));

        /// <summary>
        /// Replaced on every Execute call and kept afterwards; it holds the last set of parameters
        /// passed in.
        /// </summary>
        Hashtable _parameters;

        #endregion
                
        #region public events
        /// <summary>
        /// These are public delegate fields, not events, so subscribers assign or combine them
        /// directly.
        /// </summary>
        public EventHandler<Due_MessageEventArgs> Info;
        public EventHandler<Due_ErrorMessageEventArgs> Error;
        public EventHandler<Due_MessageEventArgs> Warning;
        public EventHandler<Due_UserActionEventArgs<bool>> UserActionRequested;
        #endregion

        #region Abstract section

        protected abstract void InternalExecute();
        protected abstract void InternalCheckEnvironment();

        #endregion

        #region protected section

        protected Hashtable Parameters { get { return _parameters; } }

        #endregion

        #region public methods

        public void Execute(Hashtable parameters)
        {
            _log.Info("Startup...");

            if (parameters == null)
                throw new ArgumentNullException("parameters", "Cannot execute without a valid set of parameters");

            // Stored before the environment check, so InternalCheckEnvironment can already read
            // Parameters.
            _parameters = parameters;

            // If the check throws, InternalExecute is never reached and "Completed" is not logged.
            CheckEnvironment();

            InternalExecute();

            _log.Info("Completed");
        }

        /// <summary>
        /// Exceptions thrown by handlers are logged and swallowed here, so a failing subscriber
        /// does not stop the workflow. OnWarning and OnInfo work the same way.
        /// </summary>
        protected virtual void OnError(int code, string title, string message, Exception exc)
        {
            try
            {
                if (Error == null) return;
                var e = new Due_ErrorMessageEventArgs(String.Empty, title, message, exc);
                e.Code = code;
                Error(this, e);
            }
            catch (Exception ex)
            {
                _log.Error("OnError", ex);
            }
        }
        protected virtual void OnWarning(int code, string title, string message)
        {
            try
            {
                if (Warning ==  null) return;
                var e = new Due_MessageEventArgs(string.Empty, title, message);
                e.Code = code;
                Warning(this, e);
            }
            catch (Exception ex)
            {
                _log.Error("OnWarning", ex);
            }
        }
        protected virtual void OnInfo(int code, string title, string message)
        {
            try
            {
                if (Info == null) return;
                var e = new Due_MessageEventArgs(String.Empty, title, message);
                e.Code = code;
                Info(this, e);
            }
            catch (Exception ex)
            {
                _log.Error("OnInfo", ex);
            }
        }
        /// <summary>
        /// The handler answers by setting UserFeedback on the arguments. With no handler attached,
        /// the value comes back as the arguments left it. Unlike the other helpers, this one
        /// rethrows handler exceptions after logging them.
        /// </summary>
        protected virtual bool OnUserActionRequested(int code, string title, string message)
        {
            try
            {
                var e = new Due_UserActionEventArgs<bool>(string.Empty, title, message);
                e.Code = code;
                if (UserActionRequested != null)
                {
                    UserActionRequested(this, e);
                }
                return e.UserFeedback;

            }
            catch (Exception ex)
            {
                _log.Error("OnUserActionRequested", ex);
                throw;
            }
        }

        #endregion



        #region private methods

        private void CheckEnvironment()
        {
            _log.Info("Checking environment....");
            _log.Info("Checking parameters...");
            if (_parameters == null)
                throw new InvalidOperationException("Cannot work without a valid set of parameters");
            
            InternalCheckEnvironment();

            _log.Info("Environment is ok");

        }

        #endregion

    }
}
