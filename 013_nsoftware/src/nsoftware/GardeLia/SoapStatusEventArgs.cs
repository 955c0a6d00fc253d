/*
 * Carries an HTTP version string, a status code and a description to handlers. All three are set
 * through internal fields and exposed read-only.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _HTTPVersion = null;
		internal int _StatusCode = 0;
		internal string _Description = null;

		public string HTTPVersion { get { return _HTTPVersion; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }

	}

}
