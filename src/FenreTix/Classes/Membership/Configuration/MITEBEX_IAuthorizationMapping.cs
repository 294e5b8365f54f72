using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.Membership.Configuration
{
    /// <summary>
    /// Authorization rules of each mapped operation, by mapping key.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IAuthorizationMapping
    {
        DataSet EvaluateAuthorizationsAsDataSet(string mappingKey, List<MITEBEX_IIdentityProfile> identityProfiles);
    }
}
