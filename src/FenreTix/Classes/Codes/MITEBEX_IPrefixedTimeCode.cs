using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Codes
{
    /// <summary>
    /// A code made of a prefix and a time token: PREFIX_0630822816000000000.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IPrefixedTimeCode : MITEBEX_IBackupableCode
    {
        string Prefix { get; }

        DateTime DateTimeToken { get; set; }

        string DateTimeTokenString { get; }

        string GetValueFromComponents(string dateTimeTokenString);
    }
}
