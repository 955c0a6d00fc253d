using System;

namespace nsoftware.SecureBlackbox {
	public class SAMLIdPServerExternalSignEventArgs : EventArgs {
		internal string Charset;

		internal long _ConnectionID;
		public long ConnectionID {
			get { return _ConnectionID; }
		}

		internal string _OperationId;
		public string OperationId {
			get { return _OperationId; }
		}

		internal string _HashAlgorithm;
		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		}

		internal string _Pars;
		public string Pars {
			get { return _Pars; }
		}

		internal string _Data;
		public string Data {
			get { return _Data; }
		}

		internal string _SignedData;
		public string SignedData {
			get { return _SignedData; }
			// The setter writes the same field the getter returns, so code in the assembly can
			// read the handler's result from _SignedData.
			set { _SignedData = value; }
		}
	}
}
