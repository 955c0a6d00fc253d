/*
 * Gives a handler the path and query string of a request that reached the return URL, both
 * read-only. The handler can supply response headers and a body through the settable properties.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthReturnURLEventArgs : AsyncEventArgs {

		internal string Charset;
		internal string _URLPath;
		internal string _QueryString;
		internal string _ResponseHeaders;
		internal string _ResponseBody;
		
		public OAuthReturnURLEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public string URLPath { get {
			return _URLPath; }
		}

		public string QueryString { get {
			return _QueryString; }
		}

		/// <summary>
		/// The field is null until assigned, and the setter stores the given string as is.
		/// </summary>
		public string ResponseHeaders { get {
			return _ResponseHeaders; }
			set { _ResponseHeaders = value; }
		}

		public string ResponseBody { get {
			return _ResponseBody; }
			set { _ResponseBody = value; }
		}

	}
}
