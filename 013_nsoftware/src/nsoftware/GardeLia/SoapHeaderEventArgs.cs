/*
 * Hands a single header field name and its value to handlers as read-only strings, filled in
 * through internal fields.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapHeaderEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Field = null;
		internal string _Value = null;

		public string Field { get { return _Field; } }
		public string Value { get { return _Value; } }

	}

}
