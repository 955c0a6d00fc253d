/*
 * Gives a handler the host name and IP address of a TLS server, and lets the handler decide
 * Accept.
 */
using System;

namespace nsoftware.SecureBlackbox {
	public class ASiCVerifierTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		internal string _ServerHost;
		public string ServerHost {get{ return _ServerHost; }}
		internal string _ServerIP;
		public string ServerIP {get{ return _ServerIP; }}
		internal bool _Accept;
		/// <summary>
		/// Unlike the host fields, handlers can set this value as well as read it.
		/// </summary>
		public bool Accept {get{ return _Accept; } set{ _Accept = value; }}

	}
}
