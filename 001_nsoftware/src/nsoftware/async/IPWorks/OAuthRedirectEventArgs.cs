/*
 * Reports a redirect target to a handler. Location is read-only, while Accept can be written by
 * the handler.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthRedirectEventArgs : AsyncEventArgs {

		internal string Charset;
		internal string _Location;
		internal bool _Accept;
		
		public OAuthRedirectEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public string Location { get {
			return _Location; }
		}

		/// <summary>
		/// The field is a bool, so it holds false until something assigns it.
		/// </summary>
		public bool Accept { get {
			return _Accept; }
			set { _Accept = value; }
		}

	}
}
