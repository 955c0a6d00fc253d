using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPSetCookie event.</summary>
	///
	/// <remarks>
	/// This event is fired when a \"Set-Cookie\" header is returned.
	/// </remarks>
  public  class HTTPSetCookieEventArgs : AsyncEventArgs {
		internal String Charset;
		internal String _Name = null;
		internal String _Value = null;
		/// <summary>
		/// Expires is kept as the raw string, not a parsed date, so interpreting its format is left
		/// to the handler.
		/// </summary>
		internal String _Expires = null;
		internal String _Domain = null;
		/// <summary>
		/// Domain and Path likewise stay null when the header did not carry them.
		/// </summary>
		internal String _Path = null;
		/// <summary>
		/// Defaults to false, so a cookie whose flag was never set reads as not secure.
		/// </summary>
		internal bool _Secure = false;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPSetCookieEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The cookie name.</summary>
		///
		/// <remarks>
		/// This is the name of the cookie to be set.
		/// </remarks>
		public String Name { get { return _Name; } }

		/// <summary>The cookie value.</summary>
		///
		/// <remarks>
		/// This is the value of the cookie.
		/// </remarks>
		public String Value { get { return _Value; } }

		/// <summary>The cookie expiration date.</summary>
		///
		/// <remarks>
		/// This is the expiration date of the cookie.
		/// </remarks>
		public String Expires { get { return _Expires; } }

		/// <summary>The cookie domain.</summary>
		///
		/// <remarks>
		/// This is the domain of the cookie.
		/// </remarks>
		public String Domain { get { return _Domain; } }

		/// <summary>The cookie path.</summary>
		///
		/// <remarks>
		/// This is the path of the cookie.
		/// </remarks>
		public String Path { get { return _Path; } }

		/// <summary>The security of the cookie.</summary>
		///
		/// <remarks>
		/// This indicates the security of the cookie.
		/// </remarks>
		public bool Secure { get { return _Secure; } }
	}
}
