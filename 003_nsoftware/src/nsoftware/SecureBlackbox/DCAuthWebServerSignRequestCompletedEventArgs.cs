/*
 * Reports a finished signing request on a connection as read-only values: the method code, hash
 * algorithm, hash bytes, key ID, parameters, method parameters and the resulting signature.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerSignRequestCompletedEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionId;
		internal int _Method;
		internal string _HashAlgorithm;
		/// <summary>
		/// Hash and Signature return the stored array itself rather than a copy made here, so a
		/// handler that writes into an element changes the array the field refers to.
		/// </summary>
		internal byte[] _Hash;
		internal string _KeyID;
		internal string _Pars;
		internal string _MethodPars;
		internal byte[] _Signature;
		
		public long ConnectionId {
			get { return _ConnectionId; }
		}
		
		public int Method {
			get { return _Method; }
		}
		
		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		}
		
		public byte[] Hash {
			get { return _Hash; }
		}
		
		public string KeyID {
			get { return _KeyID; }
		}
		
		public string Pars {
			get { return _Pars; }
		}
		
		public string MethodPars {
			get { return _MethodPars; }
		}
		
		public byte[] Signature {
			get { return _Signature; }
		}
		
		public DCAuthWebServerSignRequestCompletedEventArgs() : base() { }
	}
}
