namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	/// <summary>
	/// Carries only the host name whose secure session is being closed.
	/// </summary>
	public class WebSocketClientTLSShutdownEventArgs : EventArgs {

		internal string Charset;
		internal string _Host;

		/// <summary>Name of the server host.</summary>
		public string Host {
			get { return _Host; }
		}

		/// <summary>Creates a new WebSocketClientTLSShutdownEventArgs</summary>
		public WebSocketClientTLSShutdownEventArgs() {

		}
	}
}
