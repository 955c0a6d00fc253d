/*
 * Carries a peer's remote address and port to an accept handler, and the handler answers through
 * Accept.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerAcceptEventArgs : EventArgs {
		internal string Charset;
		internal string _RemoteAddress;
		internal int _RemotePort;
		/// <summary>
		/// _Accept starts false, so a handler that never sets Accept leaves it false.
		/// </summary>
		internal bool _Accept;
		
		public string RemoteAddress {
			get { return _RemoteAddress; }
		}
		
		public int RemotePort {
			get { return _RemotePort; }
		}
		
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		
		public DCAuthWebServerAcceptEventArgs() : base() { }
	}
}
