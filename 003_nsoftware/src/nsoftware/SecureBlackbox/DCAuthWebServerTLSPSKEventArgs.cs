/*
 * Gives a handler the PSK identity presented on a connection and lets it supply the key and a
 * ciphersuite through the two writable properties.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerTLSPSKEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _Identity;
		/// <summary>
		/// _PSK and _Ciphersuite both start null unless assigned before or during the handler.
		/// </summary>
		internal string _PSK;
		internal string _Ciphersuite;
		
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		
		public string Identity {
			get { return _Identity; }
		}
		
		public string PSK {
			get { return _PSK; }
			set { _PSK = value; }
		}
		
		public string Ciphersuite {
			get { return _Ciphersuite; }
			set { _Ciphersuite = value; }
		}
		
		public DCAuthWebServerTLSPSKEventArgs() : base() { }
	}
}
