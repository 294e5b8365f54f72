/*
 * An immutable record of one authorization check: the identity, the mapping key, the target object
 * and the result, with an optional description. ToString renders these items on one line or on
 * several.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Security
{
    /// <summary>
    /// Who asked for which mapped operation on which object, and the authorization result.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_AuthorizationRequestContext
    {
        #region Constructors

        /// <summary>
        /// The same as the full constructor with no description, which ToString then leaves out.
        /// </summary>
        public MITEBEX_AuthorizationRequestContext(MITEBEX_IIdentityProfile identity, string requestedOperationMappingKey, object targetObject, MITEBEX_AuthorizationAction result)
            : this(identity, requestedOperationMappingKey, targetObject, result, null)
        {
        }

        public MITEBEX_AuthorizationRequestContext(MITEBEX_IIdentityProfile identity, string requestedOperationMappingKey, object targetObject, MITEBEX_AuthorizationAction result, string description)
        {
            this.Identity = identity;
            this.RequestedOperationMappingKey = requestedOperationMappingKey;
            this.TargetObject = targetObject;
            this.Result = result;
            this.Description = description;
        }

        #endregion

        #region Properties

        public MITEBEX_IIdentityProfile Identity { get; }
        public string RequestedOperationMappingKey { get; }
        public object TargetObject { get; }
        public MITEBEX_AuthorizationAction Result { get; }
        public string Description { get; }

        #endregion

        /// <summary>
        /// Describes the request, one item per line when multiLine is true, otherwise on a single line.
        /// </summary>
        public string ToString(bool multiLine)
        {
            // Example: multiLine false, a null identity and target, key K, result Deny and no
            // description give "Username=(null); MappingKey=K; Target=(null); Result=Deny".
            string separator = multiLine ? Environment.NewLine : "; ";
            // A null identity or target prints "(null)", and a null mapping key prints nothing
            // after "MappingKey="; the description is the only item left out when absent.
            return "Username=" + (Identity == null ? "(null)" : Identity.Username) + separator
                + "MappingKey=" + RequestedOperationMappingKey + separator
                + "Target=" + (TargetObject == null ? "(null)" : TargetObject.ToString()) + separator
                + "Result=" + Result
                + (Description == null ? string.Empty : separator + "Description=" + Description);
        }
    }
}
