/*
 * Passes one SSL status message, read-only, to handlers; the raising code sets it internally.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Message = null;

		public string Message { get { return _Message; } }

	}

}
