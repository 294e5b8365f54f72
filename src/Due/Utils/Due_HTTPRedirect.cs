using System;
using System.Net;
using System.Runtime.InteropServices;

namespace Due.Utils
{
    /// <summary>
    /// Classe
    /// </summary>
    [ComVisible(true)] 
    public class Due_HTTPRedirect
    {
        public delegate void GuiProxyEvent(object sender, EventArgs e);
                
        /// <summary>
        /// Gestione redirect
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="webServiceUrl"></param>
        /// <param name="we"></param>
        /// <param name="gpe"></param>
        public void HandleRedirect(object sender, System.EventArgs e, ref Uri webServiceUrl, WebException we, GuiProxyEvent gpe)
        {
            // Since the exception is thrown when the response status
            // code is 302 in a dual 'host/container' configuration
            // let's handle the.
            if (we.Response is HttpWebResponse)
            {
                HttpWebResponse response = (HttpWebResponse)we.Response;
                // Only 302 Found is handled. Other statuses and non-HTTP responses leave
                // webServiceUrl unchanged and do not call gpe.
                if (response.StatusCode == HttpStatusCode.Found)
                {
                    // Create an instance of the wsdl class and point it to the new url.
                    webServiceUrl = new Uri(webServiceUrl, response.Headers["Location"]);
                    // Location is resolved against the current URL, so relative redirects work.
                    // The URL is updated before the callback, so gpe sees the new one.
                    gpe.Invoke(sender, e);
                }
            }
        }
    }
}
