using System;

using System.Runtime.InteropServices;
using System.Security.Permissions;



namespace FenreTix.Classes.DesignPatterns.Proxy
{
  /// <summary>
  /// Proxy error for connection failures; each constructor only forwards to the matching
  /// MITEBEX_ProxyException one.
  /// </summary>
  [ComVisible(true)]
	public class MITEBEX_ProxyConnectionException : MITEBEX_ProxyException {

		public MITEBEX_ProxyConnectionException() : base() { }

		public MITEBEX_ProxyConnectionException(String message) : base(message) { }

		public MITEBEX_ProxyConnectionException(String message, Exception inner) : base(message, inner) { }





	}
}
