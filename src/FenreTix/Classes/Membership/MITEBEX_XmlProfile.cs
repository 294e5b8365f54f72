/*
 * Holds one user's profile record as public fields: a Guid key, names, string and binary values,
 * and a last-updated time. Only ValuesBinary starts as null.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Membership
{
    [ComVisible(true)]
    public class MITEBEX_XmlProfile
    {
        #region Vars

            public Guid UserKey = Guid.Empty;

            public string Names = String.Empty;

            public string ValuesString = String.Empty;

            public string ValuesBinary;

            /// <summary>
            /// Set to local time when the object is created.
            /// </summary>
            public DateTime LastUpdated = DateTime.Now;

        #endregion

        #region Constructors

            public MITEBEX_XmlProfile()
            { }
        #endregion
    }
}
