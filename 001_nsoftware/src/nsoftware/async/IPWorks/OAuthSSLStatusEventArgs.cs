/*
 * Carries a single read-only SSL status message to an asynchronous event handler.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthSSLStatusEventArgs : AsyncEventArgs {

		internal string Charset;
		internal string _Message;
		
		public OAuthSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public string Message { get {
			return _Message; }
		}

	}
}
