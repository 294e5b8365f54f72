/*
 * A dictionary from mapping key to authorization set. It evaluates the set mapped to one key for a
 * list of identity profiles and returns the result as a DataSet.
 */
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Membership.Configuration
{
    /// <summary>
    /// The authorization set of each operation, by its mapping key.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_AuthorizationMapping : Dictionary<string, MITEBEX_IAuthorizationSet>, MITEBEX_IAuthorizationMapping
    {
        public DataSet EvaluateAuthorizationsAsDataSet(string mappingKey, List<MITEBEX_IIdentityProfile> identityProfiles)
        {
            MITEBEX_IAuthorizationSet set;
            // A null key is handled here because Dictionary.TryGetValue would throw
            // ArgumentNullException on it. Both a null key and an unknown key raise the same
            // MITEBEX_ArgumentException.
            if (mappingKey == null || !TryGetValue(mappingKey, out set))
                throw new MITEBEX_ArgumentException(774L, "No authorization set is mapped to the key " + mappingKey, "mappingKey");

            return set.EvaluateAuthorizationsAsDataSet(identityProfiles);
        }
    }
}
