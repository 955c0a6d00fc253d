/*
 * Describes one cookie to an event handler: name, value, expiry, domain, path and a secure flag.
 * All of them are read-only outside the assembly.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;

namespace nsoftware.@async.IPWorks {
    public class OAuthSetCookieEventArgs : AsyncEventArgs {

		internal string Charset;
		internal string _Name;
		internal string _Value;
		/// <summary>
		/// Expiry is kept as a string and is not parsed into a date.
		/// </summary>
		internal string _Expires;
		internal string _Domain;
		internal string _Path;
		/// <summary>
		/// The field is a bool, so it reads false unless it is assigned internally.
		/// </summary>
		internal bool _Secure;
		
		public OAuthSetCookieEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

		public string Name { get {
			return _Name; }
		}

		public string Value { get {
			return _Value; }
		}

		public string Expires { get {
			return _Expires; }
		}

		public string Domain { get {
			return _Domain; }
		}

		public string Path { get {
			return _Path; }
		}

		public bool Secure { get {
			return _Secure; }
		}

	}
}
