using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace FenreTix.Classes.Web
{
    [ComVisible(true)]
    public static class MITEBEX_UtilsWeb
    {
        public static bool UserAgentIsSafari(string userAgent)
        {
            if (userAgent == null)
            {
                return false;
            }

            // The match is a plain substring test, so any user agent that contains "Safari"
            // anywhere counts as a match.
            return userAgent.IndexOf("Safari", StringComparison.CurrentCultureIgnoreCase) != -1;
        }


        public static bool checkIP(string ip)
        {
            if (string.IsNullOrEmpty(ip)) return false;
            var ipStrRegEx = new Regex(@"^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$");
            Match m = ipStrRegEx.Match(ip);
            return m.Success;
        }

        /// <summary>
        /// Prepare the basic url string to append an OR more parameters at the end of it (for redirect purposes
        /// for exaple). Since the url could have an OR more parameters, this method analyze the string by checking
        /// if the last char is an
        /// </summary>
        /// <param name="val">basic url string</param>
        public static String addTokenizersToURL(String val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return string.Empty;
            }
            // "a.aspx" becomes "a.aspx?", "a.aspx?x=1" becomes "a.aspx?x=1&", and "a?" or "a?x=1&"
            // come back unchanged.
            if (val.IndexOf("?") >= 0)
            {
                //I already found a parameters start char
                //check if already ends with a parameter start or a concatenation char, returning the value itselft
                //in case of affirmative
                if (val.Trim().EndsWith("?"))
                {
                    return val;
                }
                if (val.Trim().EndsWith("&"))
                {
                    return val;
                }
                //if neither '?' is at the end, neither '&' is, return the value adding the paramter concatenation char
                return val + "&";
            }
            else
            {
                //if there's no '?' in the string, append the char at the end of the string to tell that the parameters
                //are going to start now
                return val + "?";
            }
        }

        public static bool checkEmail(String email)
        {
            if (email == null)
                return false;
            var validChars = new Regex("^\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*$");
            Match m = validChars.Match(email);
            return m.Success;
        }

        /// <summary>
        /// Build a virtual url based on the given mapping file informations
        /// </summary>
        /// <param name="fileInfo">file withing the application root or inside a subdirectory of it</param>
        /// <param name="baseDirectory">the requested mapping file subfolder</param>
        /// <param name="baseUrl">the base url to append the relative path to</param>
        /// <returns>the translated url</returns>
        /// <remarks>the structure can be nested to whatever depth</remarks>
        public static string ResolveVirtualFileNameAgainstPhysicalFileName(FileInfo fileInfo,
            DirectoryInfo baseDirectory, string baseUrl)
        {
            //the requested datasource file path replacing the shortened path
            // Both sides end with the separator, so a file directly in the base folder gives "".
            string sep = Path.DirectorySeparatorChar.ToString();
            string moduleName = (fileInfo.DirectoryName + sep).Replace(baseDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar) + sep, string.Empty);

            //replace the directory separators char to make it a right virtual path
            string virtualMoudlesDirName = moduleName.Replace(sep, "/");

            //build the right path 
            return baseUrl + virtualMoudlesDirName + fileInfo.Name;
        }

        /// <summary> 
        /// If there AR subdomains, return it as string, else return an empty string
        /// </summary> 
        /// <param name="url"><see cref="Uri"/> pointing to the requested webpage</param> 
        public static string GetSubDomain(Uri url)
        {
            //Check if the provided url contains a host name 
            if (url.HostNameType == UriHostNameType.Dns)
            {
                //getting the host name from the given url 
                string hostname = url.Host;

                //checking if it contains any dots 
                if (hostname.Split('.').Length > 2)
                {
                    //searching the last and the second last character dots and getting the subdomain 
                    int lastIndex = hostname.LastIndexOf(".");
                    int secondLastIndex = hostname.LastIndexOf(".", lastIndex - 1);
                    return hostname.Substring(0, secondLastIndex);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Wrap the http links and www addresses inside the given body in anchor tags.
        /// </summary>
        public static string ResolveLinks(string body)
        {
            body =
                Regex.Replace(body, "(http://[^ ]*[a-zA-Z0-9])", "<a href=\"$1\" target=\"_blank\">$1</a>");
            // A www address already inside a link made above (after "://") is left alone.
            body = Regex.Replace(body, "(?<!://)(www.[^ ]*[a-zA-Z0-9])",
                "<a href=\"http://$1\" target=\"_blank\">$1</a>");
            return body;
        }

        public static HttpStatusCode HttpStatus(string url)
        {
            var req = (HttpWebRequest) WebRequest.Create(url);
            try
            {
                // The timeout is 5 seconds. Any WebException, including a timeout or a 500
                // response, is reported as NotFound.
                req.Timeout = 5000;
                using(var response = (HttpWebResponse)req.GetResponse())
                {
                    return response.StatusCode;
                }
            }
            catch (WebException)
            {
                return HttpStatusCode.NotFound;
            }
        }

        public static string GetUriContent(Uri uri)
        {
            var req = (HttpWebRequest)WebRequest.Create(uri);
            // 900000 ms is 15 minutes. The response is always decoded as UTF-8, whatever charset
            // the server declares.
            req.Timeout = 900000;
            req.Credentials = CredentialCache.DefaultCredentials;
            using (var response = (HttpWebResponse)req.GetResponse())
            {
                Stream stream = response.GetResponseStream();
                var reader = new StreamReader(stream, Encoding.UTF8);
                string content = reader.ReadToEnd();
                reader.Close();
                return content;
            }
        }

        public static Image DownloadImage(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.AllowWriteStreamBuffering = true;
            request.Timeout = 900000;

            using (WebResponse response = request.GetResponse())
            {
                Stream stream = response.GetResponseStream();
                // GDI+ needs the image's stream to stay open while the image is in use, so the
                // image reads from a copy in memory that lives as long as the image.
                return Image.FromStream(new MemoryStream(ReadFully(stream)));
            }
        }

        public static Stream GetImageStream(Uri uri, out string contentType)
        {
            var req = (HttpWebRequest)WebRequest.Create(uri);
            req.MaximumAutomaticRedirections = 4;
            // MaximumResponseHeadersLength is measured in kilobytes, so this allows up to 4 KB of
            // response headers.
            req.MaximumResponseHeadersLength = 4;
            req.Credentials = CredentialCache.DefaultCredentials;
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                Stream stream = resp.GetResponseStream();
                var reader = new BinaryReader(stream);
                //Now is time to stuff the returning object
                //read all bytes in the Stream
                var ms = new MemoryStream();
                try
                {
                    while (true)
                    {
                        // The loop copies one byte at a time and stops only on EndOfStreamException.
                        // That exception is the normal way this loop ends.
                        ms.WriteByte(reader.ReadByte());
                    }
                }
                catch (EndOfStreamException)
                {
                    // The stream is rewound so the caller reads from the start. The caller owns the
                    // returned MemoryStream.
                    ms.Position = 0;
                }
                contentType = resp.ContentType;
                resp.Close();

                return ms;
            }
        }

        public static byte[] GetContentBytes(string uriOrPath)
        {
            byte[] ret = null;
            // Absolute URIs are fetched first. A local path is read only if it is not a
            // well-formed absolute URI. Returns null when the value is neither a URI nor an
            // existing file.
            if (Uri.IsWellFormedUriString(uriOrPath, UriKind.Absolute))
            {
                ret = GetUriContentBytes(new Uri(uriOrPath));
            }
            else if (File.Exists(uriOrPath))
            {
                ret = ReadFully(uriOrPath);
            }
            return ret;
        }

        public static byte[] ReadFully(string filePath)
        {
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return ReadFully(fs);
            }
        }

        public static byte[] ReadFully(Stream stream)
        {
            var buffer = new byte[32768];
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }


        public static byte[] GetUriContentBytes(Uri uri)
        {
            var buf = new byte[4096];
            WebRequest req = WebRequest.Create(uri);
            using (WebResponse resp = req.GetResponse())
            using (Stream stream = resp.GetResponseStream())
            using (var ms = new MemoryStream())
            {
                int bytesRead;
                do
                {
                    bytesRead = stream.Read(buf, 0, buf.Length);
                    // The last pass writes zero bytes when the stream ends, which adds nothing to
                    // the result.
                    ms.Write(buf, 0, bytesRead);
                } while (bytesRead != 0);

                return ms.ToArray();
            }
        }

        public static string GetUriContent(Uri uri, HttpContext context, bool addAuthenticationCookie)
        {
            var req = (HttpWebRequest)WebRequest.Create(uri);
            req.Timeout = 900000;
            if (addAuthenticationCookie)
            {
                const string sessionCookieName = "ASP.NET_SessionId";
                HttpCookie sessionIdCookie = context.Request.Cookies[sessionCookieName];
                if (sessionIdCookie != null)
                {
                    // Only the session cookie is forwarded, with the domain set to the current
                    // request's host (a cookie domain holds no port). The target server gets the
                    // same session only if it shares that host.
                    var authCookie = new Cookie(sessionCookieName, sessionIdCookie.Value, sessionIdCookie.Path, context.Request.Url.Host);
                    req.CookieContainer = new CookieContainer();
                    req.CookieContainer.Add(authCookie);
                }
            }
            using (var response = (HttpWebResponse)req.GetResponse())
            {
                Stream stream = response.GetResponseStream();
                var reader = new StreamReader(stream, Encoding.UTF8);
                string content = reader.ReadToEnd();
                reader.Close();
                return content;
            }
        }
    }
}
