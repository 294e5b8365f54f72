/*
 * Defines the security exception family: a base type that carries a numeric code, and a sealed
 * authorization exception that also records the request context of an authorization. Each
 * authorization constructor builds a MITEBEX_AuthorizationRequestContext from the identity,
 * operation mapping key, target object and result, and the Message override appends that context
 * to the base message.
 */
using System;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// This class adds no state. It only forwards the numeric code, message and inner exception to
    /// MITEBEX_Exception.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_SecurityException : MITEBEX_Exception
    {
        #region Constructors

        public MITEBEX_SecurityException(long code)
            : base(code)
        {
        }

        public MITEBEX_SecurityException(long code, string message)
            : base(code, message)
        {
        }

        public MITEBEX_SecurityException(long code, string message, Exception innerException)
            : base(code, message, innerException)
        {
        }

        #endregion
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public sealed class MITEBEX_AuthorizationException : MITEBEX_SecurityException
    {
        #region Private vars

        /// <summary>
        /// Readonly and created in every constructor, so Context is never null after construction.
        /// </summary>
        private readonly MITEBEX_AuthorizationRequestContext _context;

        #endregion

        public MITEBEX_AuthorizationRequestContext Context
        {
            get
            {
                return this._context;
            }
        }

        #region Constructors

        /// <summary>
        /// Without a message, the context is built with no description argument.
        /// </summary>
        public MITEBEX_AuthorizationException(long code, MITEBEX_IIdentityProfile identity, string requestedOperationMappingKey, object targetObject, MITEBEX_AuthorizationAction result)
            : base(code)
        {
            this._context = new MITEBEX_AuthorizationRequestContext(identity, requestedOperationMappingKey, targetObject, result);
        }

        /// <summary>
        /// Here the exception message is also passed to the context as its description; the
        /// overload that adds an inner exception does the same.
        /// </summary>
        public MITEBEX_AuthorizationException(long code, MITEBEX_IIdentityProfile identity, string requestedOperationMappingKey, object targetObject, MITEBEX_AuthorizationAction result, string message)
            : base(code, message)
        {
            this._context = new MITEBEX_AuthorizationRequestContext(identity, requestedOperationMappingKey, targetObject, result, message);
        }

        public MITEBEX_AuthorizationException(long code, MITEBEX_IIdentityProfile identity, string requestedOperationMappingKey, object targetObject, MITEBEX_AuthorizationAction result, string message, Exception innerException)
            : base(code, message, innerException)
        {
            this._context = new MITEBEX_AuthorizationRequestContext(identity, requestedOperationMappingKey, targetObject, result, message);
        }

        /// <summary>
        /// When a separate contextFriendlyDescription is given, it goes to the context while
        /// message stays on the exception; the overload below differs only in having no inner
        /// exception.
        /// </summary>
        public MITEBEX_AuthorizationException(long code, MITEBEX_IIdentityProfile identity, string requestedOperationMappingKey, object targetObject, MITEBEX_AuthorizationAction result, string message, string contextFriendlyDescription, Exception innerException)
            : base(code, message, innerException)
        {
            this._context = new MITEBEX_AuthorizationRequestContext(identity, requestedOperationMappingKey, targetObject, result, contextFriendlyDescription);
        }

        public MITEBEX_AuthorizationException(long code, MITEBEX_IIdentityProfile identity, string requestedOperationMappingKey, object targetObject, MITEBEX_AuthorizationAction result, string message, string contextFriendlyDescription)
            : base(code, message)
        {
            this._context = new MITEBEX_AuthorizationRequestContext(identity, requestedOperationMappingKey, targetObject, result, contextFriendlyDescription);
        }

        #endregion

        /// <summary>
        /// Built on each read: the base message, a line break, then "Context=" and the context text
        /// from ToString(false).
        /// </summary>
        public override string Message
        {
            get
            {
                return base.Message + Environment.NewLine + "Context=" + this.Context.ToString(false);
            }
        }
    }
}
