/*
 * Presents a pending signing request with the same details as the completed event but without a
 * signature. A handler approves or rejects it through Allow.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerSignRequestEventArgs : EventArgs {
		internal string Charset;
		internal long _ConnectionId;
		internal int _Method;
		internal string _HashAlgorithm;
		internal byte[] _Hash;
		internal string _KeyID;
		internal string _Pars;
		internal string _MethodPars;
		/// <summary>
		/// _Allow starts false. Hash returns the stored array by reference, so changes to its
		/// elements are seen by any code holding the same array.
		/// </summary>
		internal bool _Allow;
		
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
		
		public bool Allow {
			get { return _Allow; }
			set { _Allow = value; }
		}
		
		public DCAuthWebServerSignRequestEventArgs() : base() { }
	}
}
