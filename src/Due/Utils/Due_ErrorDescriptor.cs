using System;
using System.Collections;
using System.Runtime.InteropServices;
using log4net;

namespace Due.Utils
{
    /// <summary>
    /// Describes an error for the user: title, message, extended message, the exception and a context of
    /// further data.
    /// </summary>
    [ComVisible(true)]
    public class Due_ErrorDescriptor
    {
        public Due_ErrorDescriptor() : this(null, null, null, null, null) { }

        public Due_ErrorDescriptor(Exception exc) : this(null, null, null, exc, null) { }

        public Due_ErrorDescriptor(string title, Exception exc) : this(title, null, null, exc, null) { }

        public Due_ErrorDescriptor(string title, string message, Exception exc) : this(title, message, null, exc, null) { }

        public Due_ErrorDescriptor(string title, string message, string extendedMessage, Exception exc) : this(title, message, extendedMessage, exc, null) { }

        /// <summary>
        /// Logs the error on <paramref name="log"/> when one is given.
        /// </summary>
        public Due_ErrorDescriptor(string title, string message, string extendedMessage, Exception exc, ILog log)
        {
            Title = title;
            Message = message ?? (exc == null ? null : exc.Message);
            ExtendedMessage = extendedMessage;
            Error = exc;
            Context = new Hashtable();
            if (log != null)
                log.Error(ShortDescription, exc);
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public string ExtendedMessage { get; set; }
        public Exception Error { get; set; }
        public Hashtable Context { get; private set; }

        /// <summary>
        /// "Title: message", for the user.
        /// </summary>
        public string ShortDescription
        {
            get
            {
                if (!Due_StringUtils.HasContent(Title)) return Message;
                if (!Due_StringUtils.HasContent(Message)) return Title;
                return Title + ": " + Message;
            }
        }

        /// <summary>
        /// The whole description, as sent to support with a failing script.
        /// </summary>
        public string Description
        {
            get { return ToString(); }
        }

        public override string ToString()
        {
            string res = ShortDescription;
            if (Due_StringUtils.HasContent(ExtendedMessage))
                res += Due_StringUtils.ReturnNewLine + ExtendedMessage;
            if (Error != null)
                res += Due_StringUtils.ReturnNewLine + Due_ReflectionUtils.GetExtendedDescription(Error);
            return res;
        }
    }
}
