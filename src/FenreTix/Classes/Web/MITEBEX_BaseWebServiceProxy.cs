namespace FenreTix.Classes.Web
{
    using System;
    using System.Web.Services.Protocols;
    using System.Net;

    /// <summary>
    /// classe base di tutti i proxy dei web services JBONES
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class MITEBEX_BaseWebServiceProxy<T> : IDisposable where T : SoapHttpClientProtocol, new()
    {
        private T _lazyService;

        /// <summary>
        /// the constructor of this class simply sets the basic usage parameters:
        /// these are the URL to the remote web services and the timeout in milliesconds before declaring
        /// the remote site unable to reach;
        /// we suggest a greater-or-equal-to 1000 value
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        public MITEBEX_BaseWebServiceProxy(String url, Int32 timeout)
        {
            // The proxy is created before Initialize because Initialize writes to Service. A
            // GetNewProxy override runs during base construction, before the derived constructor
            // body, so it must not rely on derived fields.
            _lazyService = GetNewProxy();
            Initialize(url, timeout);
        }

        /// <summary>
        /// The default behaviour is to invoke the default constructor of the generic proxy; this
        /// methid can be overrided by derived classes who should not redfine lazy initialization
        /// but rather should customize how a new proxy is instantiated
        /// </summary>
        /// <returns></returns>
        protected virtual T GetNewProxy()
        {
            return new T();
        }

        /// <summary>
        /// gets a reference to the WebService proxy
        /// </summary>
        public T Service
        {
            get
            {
                return this._lazyService;
            }
        }

        /// <summary>
        /// after the call to this method, the Service property will points to a ready-to-be-used
        /// proxy for the remote WebService;
        /// Basically, the url where to find the remote web service and the timeout before aborting
        /// a trial are set
        /// </summary>
        /// <param name="webSiteUrl"></param>
        /// <param name="timeout"></param>
        public void Initialize(String webSiteUrl, Int32 timeout)
        {
            // This can also be called again later to point the same proxy at another URL or
            // timeout. The existing cookie container is kept, so session cookies survive the
            // change.
            Service.Url = webSiteUrl;
            Service.Timeout = timeout;
            Service.AllowAutoRedirect = true;
            Service.EnableDecompression = true;
            if (Service.CookieContainer == null)
            {
                Service.CookieContainer = new CookieContainer();
            }
        }

        #region IDisposable Interface
        public void Dispose()
        {
            // Disposing twice calls Dispose on the proxy again, because the field is not cleared.
            if (_lazyService != null)
            {
                this._lazyService.Dispose();
            }
        }
        #endregion IDisposable Interface
    }
}
