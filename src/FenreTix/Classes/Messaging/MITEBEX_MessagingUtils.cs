using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Messaging
{
    /// <summary>
    /// Useful methods and functions for massaging
    /// </summary>
    [ComVisible (true)]
    public static class MITEBEX_MessagingUtils
    {
        /// <summary>
        /// Opens the default email client with the given message "ready to send".
        /// To send the message user needs to press &quot;Send&quot; button on email client.
        /// </summary>
        /// <param name="mailToCsvList">The destination mail address, or a semicolon separated list of mail addresses</param>
        /// <param name="ccCsvList">The CC mail address, or a semicolon separated list of mail addresses</param>
        /// <param name="bccCsvList">The BCC mail address, or a semicolon separated list of mail addresses</param>
        /// <param name="subjectCsvList">The message Subject, or a semicolon separated list subject related to mailToList, ccList and bccList index</param> 
        /// <param name="bodyCsvList">The message Body</param>
        /// <param name="attachedFilePath">File path to attach</param>
        public static void OpenDefaultEmailClient(string mailToCsvList, string ccCsvList, string bccCsvList , string subjectCsvList, string bodyCsvList, string attachedFilePath)
        {
            string messaggio = GetMailToUri(mailToCsvList, ccCsvList, bccCsvList, subjectCsvList, bodyCsvList, attachedFilePath);

            // Eseguo
            Process messageProcess = new Process();
            // The mailto URI is used as the file name. With UseShellExecute the shell passes it to
            // the registered mail handler, and Start throws Win32Exception when none is
            // registered.
            messageProcess.StartInfo.FileName = messaggio;
            messageProcess.StartInfo.UseShellExecute = true;
            messageProcess.StartInfo.RedirectStandardOutput = false;
            messageProcess.Start();
            // Dispose only releases the Process object, and the mail client keeps running.
            messageProcess.Dispose();
        }

        /// <summary>
        /// The mailto: link that <see cref="OpenDefaultEmailClient"/> opens: the addresses, then the fields
        /// that have content, the first after '?' and the others after '&amp;'.
        /// </summary>
        public static string GetMailToUri(string mailToCsvList, string ccCsvList, string bccCsvList, string subjectCsvList, string bodyCsvList, string attachedFilePath)
        {
            // Compongo il commando per la chiamata CLI per mostrare a video il mail client abilitato al send di messaggistica
            StringBuilder messaggio = new StringBuilder();
            // '&' separates mailto fields, so it is replaced by '_' in every value. Without this,
            // a value containing '&' would be split into a separate field.
            messaggio.Append(String.Format(@"mailto:{0}", MITEBEX_Utils.SafeCastToString(mailToCsvList).Replace("&", "_")));
            if (MITEBEX_Utils.HasReadableContent(ccCsvList))
                messaggio.Append(String.Format(@"&cc={0}", ccCsvList.Replace("&", "_")));

            if (MITEBEX_Utils.HasReadableContent(bccCsvList))
                messaggio.Append(String.Format(@"&bcc={0}", bccCsvList.Replace("&", "_")));

            if (MITEBEX_Utils.HasReadableContent(subjectCsvList))
                messaggio.Append(String.Format(@"&subject={0}", subjectCsvList.Replace("&", "_")));

            if (MITEBEX_Utils.HasReadableContent(bodyCsvList))
                messaggio.Append(String.Format(@"&body={0}", bodyCsvList.Replace("&", "_")));

            if (MITEBEX_Utils.HasReadableContent(attachedFilePath))
                messaggio.Append(String.Format(@"&Attach=""{0}""", attachedFilePath.Replace("&", "_")));

            // No value holds '&' any more: the first one is the first field's, which follows '?'.
            int firstField = messaggio.ToString().IndexOf('&');
            if (firstField >= 0)
                messaggio[firstField] = '?';
            return messaggio.ToString();
        }
    }
}
