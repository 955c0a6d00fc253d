/*
 * Carries an error code and description to a handler of an asynchronous OAuth error event. Both
 * values are read-only to callers and are set through the internal fields.
 */
#pragma warning disable 1591

using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthErrorEventArgs : AsyncEventArgs {

		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		
		public OAuthErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public int ErrorCode { get {
			return _ErrorCode; }
		}

		public string Description { get {
			return _Description; }
		}

	}
}
