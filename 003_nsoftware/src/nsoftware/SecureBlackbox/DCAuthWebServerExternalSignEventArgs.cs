/*
 * Passes a connection's signing operation ID, hash algorithm, parameters and data to a handler.
 * SignedData is the only writable property, and the handler uses it to hand back its result.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerExternalSignEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionID;
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		/// <summary>
		/// _SignedData starts null and stays null if no code assigns SignedData.
		/// </summary>
		internal string _SignedData;
		
		public long ConnectionID {
			get { return _ConnectionID; }
		}
		
		public string OperationId {
			get { return _OperationId; }
		}
		
		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		}
		
		public string Pars {
			get { return _Pars; }
		}
		
		public string Data {
			get { return _Data; }
		}
		
		public string SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
		}
		
		public DCAuthWebServerExternalSignEventArgs() : base() { }
	}
}
