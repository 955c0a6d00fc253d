/*
 * Describes one cookie through its name, value, expiry, domain, path and a Secure flag. Every
 * value is exposed read-only from internal fields. The strings default to null and Secure defaults
 * to false.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapSetCookieEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Name = null;
		internal string _Value = null;
		internal string _Expires = null;
		internal string _Domain = null;
		internal string _Path = null;
		internal bool _Secure = false;

		public string Name { get { return _Name; } }
		public string Value { get { return _Value; } }
		public string Expires { get { return _Expires; } }
		public string Domain { get { return _Domain; } }
		public string Path { get { return _Path; } }
		public bool Secure { get { return _Secure; } }

	}

}
