/*
 * Carries an error code and a description to error handlers. Both are set internally and exposed
 * read-only, defaulting to 0 and null.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapErrorEventArgs : EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }

	}

}
