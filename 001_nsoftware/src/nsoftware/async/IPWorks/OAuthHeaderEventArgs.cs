/*
 * Carries one header field name and its value to an asynchronous event handler. The public
 * properties only read the internal fields, so a handler cannot change them.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthHeaderEventArgs : AsyncEventArgs {

		internal string Charset;
		internal string _Field;
		internal string _Value;
		
		public OAuthHeaderEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public string Field { get {
			return _Field; }
		}

		public string Value { get {
			return _Value; }
		}

	}
}
