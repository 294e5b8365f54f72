using System;

using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Services
{
    /// <summary>
    /// Represents an exception that can be thrown by a <see cref="T:MITEBEX_Service">Service</see> or by a <see cref="T:MITEBEX_ServiceSubSystem">Service SubSytem</see>.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_ServiceException : MITEBEX_Exception
    {
        #region Constructors, destructor and members

        /// <summary>
        /// Bound on construction.
        /// </summary>
        private readonly MITEBEX_IService _subSystem;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="code">the internal business code which identifies the Exception</param>
        /// <param name="ss">a <see cref="T:MITEBEX_IService">Service Subsystem</see> </param>
        /// <param name="message">a <see cref="T:System.String">String</see> that represents the message describing the Exception</param>
        public MITEBEX_ServiceException(long code, MITEBEX_IService ss, string message)
            : base(code, message)
        {
            // Null is accepted; ToString then shows a fallback subsystem label.
            this._subSystem = ss;
        }

        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="code">the internal business code which identifies the Exception</param>
        /// <param name="ss">a <see cref="T:MITEBEX_IService">Service Subsystem</see> </param>
        /// <param name="message">a <see cref="T:System.String">String</see> that represents the message describing the Exception</param>
        /// <param name="innerException">inner exception</param>
        public MITEBEX_ServiceException(long code, MITEBEX_IService ss, string message, Exception innerException)
            : base(code, message, innerException)
        {
            this._subSystem = ss;
        }

        #endregion

        #region Exception Membri di

        /// <summary>
        /// Gets the <see cref="T:MITEBEX_IService">Subsystem</see> 
        /// which leads to this <see cref="T:MITEBEX_ServiceException">Exception</see>
        /// </summary>
        public MITEBEX_IService SubSystem
        {
            get
            {
                return this._subSystem;
            }
        }

        /// <summary>
        /// This method overloads ToString method.
        /// </summary>
        public override string ToString()
        {
            // The subsystem text is placed before the base text, separated by a colon, with the
            // fallback label used when the subsystem cannot be rendered.
            return MITEBEX_Utils.SafeCastToString(this._subSystem, "UNKNOW SUBSYSTEM") + ":" + base.ToString();
        }

        #endregion
    }

    /// <summary>
    /// The <see cref="T:MITEBEX_NotFoundMandatorySubSystemException">Exception</see> that represents a 
    /// missing mandatory <see cref="T:MITEBEX_IService">Subsystem</see>.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_NotFoundMandatorySubSystemException : MITEBEX_ServiceException
    {
        /// <summary>
        /// The <see cref="T:System.Type">Type</see> that was not found.
        /// </summary>
        private Type _requestedType;

        /// <summary>
        /// Gets the <see cref="T:System.Type">Type</see> that was not found.
        /// </summary>
        public Type RequestedType
        {
            get
            {
                return this._requestedType;
            }
        }

        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="code">the internal business code which identifies the Exception</param>
        /// <param name="ss">a <see cref="T:MITEBEX_IService">Service Subsystem</see> </param>
        /// <param name="t">the <see cref="T:System.Type">Type</see> that was not found</param>
        public MITEBEX_NotFoundMandatorySubSystemException(long code, MITEBEX_IService ss, Type t)
            : base(code, ss, string.Empty)
        {
            // This overload passes an empty message to the base exception; the requested type
            // carries the detail.
            this._requestedType = t;
        }

        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="code">the internal business code which identifies the Exception</param>
        /// <param name="ss">a <see cref="T:MITEBEX_IService">Service Subsystem</see> </param>
        /// <param name="t">the <see cref="T:System.Type">Type</see> that was not found</param>
        /// <param name="message">a <see cref="T:System.String">String</see> that represents the message describing the Exception</param>
        public MITEBEX_NotFoundMandatorySubSystemException(long code, MITEBEX_IService ss, Type t, string message)
            : base(code, ss, message)
        {
            this._requestedType = t;
        }

        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="code">the internal business code which identifies the Exception</param>
        /// <param name="ss">a <see cref="T:MITEBEX_IService">Service Subsystem</see> </param>
        /// <param name="t">the <see cref="T:System.Type">Type</see> that was not found</param>
        /// <param name="message">a <see cref="T:System.String">String</see> that represents the message describing the Exception</param>
        /// <param name="innerException">inner exception</param>
        public MITEBEX_NotFoundMandatorySubSystemException(long code, MITEBEX_IService ss, Type t, string message, Exception innerException)
            : base(code, ss, message, innerException)
        {
            this._requestedType = t;
        }


        /// <summary>
        /// This method overloads ToString method.
        /// </summary>
        public override string ToString()
        {
            // Extends the base text with the requested type on a new line.
            string s = base.ToString();
            // Reads FullName directly, so a null requested type makes ToString itself throw
            // NullReferenceException.
            s += Environment.NewLine + "RequestedType = " + this._requestedType.FullName;
            return s;
        }
    }  
}
