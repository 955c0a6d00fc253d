using System;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///Requests an external signature of the supplied data.
    /// </summary>
    public class WebDAVServerExternalSignEventArgs : EventArgs {
        internal string Charset;
        internal long _ConnectionID;
        internal string _OperationId;
        internal string _HashAlgorithm;
        internal string _Pars;
        internal string _Data;
        internal string _SignedData;

		/// <summary>
		///The unique identifier of the connection on which the event fired.
		/// </summary>
        public long ConnectionID {
            get { return _ConnectionID; }
        }

		/// <summary>
		///the operation id.
		/// </summary>
        public string OperationId {
            get { return _OperationId; }
        }

		/// <summary>
		///the hash algorithm to use.
		/// </summary>
        public string HashAlgorithm {
            get { return _HashAlgorithm; }
        }

		/// <summary>
		///the signature parameters.
		/// </summary>
        public string Pars {
            get { return _Pars; }
        }

		/// <summary>
		///the data to sign.
		/// </summary>
        public string Data {
            get { return _Data; }
        }

		/// <summary>
		///the resulting signature.
		/// </summary>
        public string SignedData {
            get { return _SignedData; }
            set { _SignedData = value; }
        }
			
    }
}
