/*
 * Asks a handler whether to accept a connection's TLS certificate. Accept starts false unless its
 * field is assigned before the event is raised.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerTLSCertValidateEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal bool _Accept;
		
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		
		public DCAuthWebServerTLSCertValidateEventArgs() : base() { }
	}
}
