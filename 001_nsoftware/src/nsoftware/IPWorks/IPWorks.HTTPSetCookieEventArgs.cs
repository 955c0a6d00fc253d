/*
 * Event data describing one cookie: name, value, expiry, domain, path and a secure flag. Expires
 * is kept as a string, and nothing here parses it as a date.
 */
using System;
namespace nsoftware.IPWorks {
	public class HTTPSetCookieEventArgs : EventArgs
	{
		internal string Charset;
		internal string _Name;
		internal string _Value;
		internal string _Expires;
		internal string _Domain;
		internal string _Path;
		internal bool _Secure;

		public string Name { get { return _Name; } }
		public string Value { get { return _Value; } }
		public string Expires { get { return _Expires; } }
		public string Domain { get { return _Domain; } }
		public string Path { get { return _Path; } }
		public bool Secure { get { return _Secure; } }
	}
}
