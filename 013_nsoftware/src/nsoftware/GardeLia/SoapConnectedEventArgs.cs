/*
 * Carries a status code and a description to connected-event handlers. The raising code fills the
 * internal fields, and the properties expose them read-only.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapConnectedEventArgs : EventArgs {
		internal string Charset = null;
		internal int _StatusCode = 0;
		internal string _Description = null;

		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }

	}

}
