/*
 * Event data for one cookie: name, value, expiry, domain and path as strings, plus a Secure flag,
 * all read-only to handlers.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	public class SoapSetCookieEventArgs : EventArgs {
		internal string Charset = null;
		public string Name {
			get {
				return _Name;
			}
		}
		internal string _Name = null;

		public string Value {
			get {
				return _Value;
			}
		}
		internal string _Value = null;

		public string Expires {
			get {
				return _Expires;
			}
		}
		internal string _Expires = null;

		public string Domain {
			get {
				return _Domain;
			}
		}
		internal string _Domain = null;

		public string Path {
			get {
				return _Path;
			}
		}
		internal string _Path = null;

		/// <summary>
		/// Secure defaults to false, and every string member stays null until the library fills it.
		/// </summary>
		public bool Secure {
			get {
				return _Secure;
			}
		}
		internal bool _Secure = false;    
		public SoapSetCookieEventArgs() {}
	}
}
