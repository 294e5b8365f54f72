/*
 * Adds or removes a log4net appender on the root logger of the default repository, and writes
 * error entries whose text joins a numeric error code with a message. Each appender method checks
 * the root's current appenders first, so adding one already present or removing one already absent
 * does nothing. Both go through GetRoot, which needs the repository to be log4net's Hierarchy.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

using log4net;
using log4net.Core;
using log4net.Config;
using log4net.Repository.Hierarchy;

using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Log
{
    [ComVisible(true)]
    public static class MITEBEX_LogUtils
    {
        #region Custom Appender Management

            public static void AttachCustomAppender(log4net.Appender.IAppender appender)
            {
                Logger logger = GetRoot();

                if (!logger.Appenders.Contains(appender))
                {
                    logger.AddAppender(appender);
                }
            }

            public static void DetachCustomAppender(log4net.Appender.IAppender appender)
            {
                Logger logger = GetRoot();

                if (logger.Appenders.Contains(appender))
                {
                    logger.RemoveAppender(appender);
                }
            }


            private static Logger GetRoot()
            {
                // The explicit cast throws InvalidCastException if the configured repository is
                // not a Hierarchy.
                return ((Hierarchy)LogManager.GetLoggerRepository()).Root;
            }
        #endregion

        #region Error

            public static void Error(log4net.ILog log, long errorCode, object message, Exception exception)
            {
                // The message is turned into a string with SafeCastToString before being combined
                // with the code, and the exception is passed through unchanged.
                log.Error( MITEBEX_Exception.GetErrorMessage(errorCode, MITEBEX_Utils.SafeCastToString(message)), exception);
            }

        #endregion
    }
}
