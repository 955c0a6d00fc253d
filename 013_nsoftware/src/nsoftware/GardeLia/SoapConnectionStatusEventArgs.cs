/*
 * Carries a connection event name, status code and description to handlers. The values are set
 * through internal fields inside the assembly and exposed as read-only properties, with StatusCode
 * defaulting to 0.
 */
namespace nsoftware.GardeLia {
	using FtpClient;
	using System;
	#pragma warning disable 1591

	public class SoapConnectionStatusEventArgs : EventArgs {
		internal string Charset = null;
		internal string _ConnectionEvent = null;
		internal int _StatusCode = 0;
		internal string _Description = null;

		public string ConnectionEvent { get { return _ConnectionEvent; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }

	}

}
