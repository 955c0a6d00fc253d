/*
 * Hands event handlers a cookie's name, value, expiry, domain, path and secure flag as read-only
 * properties backed by internal fields.
 */
namespace nsoftware.@async.IPWorks {
	using System;

	public class RestSetCookieEventArgs : EventArgs {

		public string Name {
			get { return _Name; }
		}
		internal string _Name = null;

		public string Value {
			get { return _Value; }
		}
		internal string _Value = null;

		public string Expires {
			get { return _Expires; }
		}
		/// <summary>
		/// Held as a string, so no date parsing happens here.
		/// </summary>
		internal string _Expires = null;

		public string Domain {
			get { return _Domain; }
		}
		internal string _Domain = null;

		public string Path {
			get { return _Path; }
		}
		internal string _Path = null;

		public bool Secure {
			get { return _Secure; }
		}
		/// <summary>
		/// Defaults to false, so the cookie reads as not secure unless assembly code sets it.
		/// </summary>
		internal bool _Secure = false;
		internal string Charset = null;

	}
}
