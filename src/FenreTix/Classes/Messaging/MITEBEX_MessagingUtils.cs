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
        /// The mailto: URI that <see cref="OpenDefaultEmailClient"/> opens: the addresses ('&amp;'
        /// replaced by '_'), then the fields that have content, the first after '?' and the others
        /// after '&amp;' (RFC 6068). Field values are percent-encoded, so an '&amp;' stays in its value.
        /// </summary>
        public static string GetMailToUri(string mailToCsvList, string ccCsvList, string bccCsvList, string subjectCsvList, string bodyCsvList, string attachedFilePath)
        {
            // Compongo il commando per la chiamata CLI per mostrare a video il mail client abilitato al send di messaggistica
            StringBuilder messaggio = new StringBuilder();
            messaggio.Append(String.Format(@"mailto:{0}", MITEBEX_Utils.SafeCastToString(mailToCsvList).Replace("&", "_")));
            AppendMailToField(messaggio, "cc", ccCsvList);
            AppendMailToField(messaggio, "bcc", bccCsvList);
            AppendMailToField(messaggio, "subject", subjectCsvList);
            AppendMailToField(messaggio, "body", bodyCsvList);
            AppendMailToField(messaggio, "Attach", attachedFilePath);
            return messaggio.ToString();
        }

        private static void AppendMailToField(StringBuilder messaggio, string name, string value)
        {
            if (MITEBEX_Utils.HasReadableContent(value))
                messaggio.Append(messaggio.ToString().IndexOf('?') < 0 ? "?" : "&").Append(name).Append("=").Append(Uri.EscapeDataString(value));
        }
    }
}
