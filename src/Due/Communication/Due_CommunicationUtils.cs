using System;
using System.Net.Mail; 
using System.Text.RegularExpressions;
using Due.Utils;
using FenreTix.Classes.Utils;
using System.Runtime.InteropServices;

namespace Due.Communication
{
    [ComVisible(true)]
    public static class Due_CommunicationUtils
    {
        public static bool IsValidPhoneNumber(string phoneNumber)
        {
            // Matches digits, an optional '-', space and '/' in that order, then digits:
            // "02-1234", "02 1234" and "02/1234" pass. An empty string also passes.
            Regex digitsOnly = new Regex(@"^([0-9]*\-?\ ?\/?[0-9]*)$");
            return digitsOnly.IsMatch(phoneNumber);
        }

        /// <summary>
        /// Pulisce i valori da tutti gli eventuali caratteri che possono disturbare la ricerca, ad esempio '(' e ')'.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string CleanPhoneNumber(string value)
        {
            if (value == null) return string.Empty;
            string res = value;
            res = res.Trim();
            // A leading '+' becomes the international "00" prefix before non-digits are stripped:
            // "+39 (02) 123" gives "003902123".
            if (res.StartsWith("+") && res.Length >= 2) res = "00" + res.Substring(1);
            Regex regex = new Regex(@"[^0-9]");

            res = regex.Replace(res, string.Empty);
            return res;
        }
    }
}
