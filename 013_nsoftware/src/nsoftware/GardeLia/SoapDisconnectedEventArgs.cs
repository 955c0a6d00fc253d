/*
 * Carries a status code and a description to disconnected-event handlers. The raiser sets the
 * internal fields, and the properties only read them.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapDisconnectedEventArgs : EventArgs {
		internal string Charset = null;
		internal int _StatusCode = 0;
		internal string _Description = null;

		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }

	}

}
