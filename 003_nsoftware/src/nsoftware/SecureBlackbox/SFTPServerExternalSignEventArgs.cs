using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Asks the handler to sign a hash outside the server. SignedData is the only writable value.
	/// OperationId ties the request to its answer, and Pars is a comma-separated list.
	/// </summary>
	public class SFTPServerExternalSignEventArgs : System.EventArgs {
		// Connection ID.
		internal long _ConnectionID;

		// A unique operation id.
		internal string _OperationId;

		// Hash algorithm to be used for signing.
		internal string _HashAlgorithm;

		// A comma-separated list of low-level signing parameters.
		internal string _Pars;

		// The hash of the data to be signed.
		internal string _Data;

		// The signed data.
		internal string _SignedData;

		/// <summary>Returns connection ID.</summary>
		public long ConnectionID { get { return _ConnectionID; } }
		/// <summary>Returns a unique operation id.</summary>
		public string OperationId { get { return _OperationId; } }
		/// <summary>Returns hash algorithm to be used for signing.</summary>
		public string HashAlgorithm { get { return _HashAlgorithm; } }
		/// <summary>Returns a comma-separated list of low-level signing parameters.</summary>
		public string Pars { get { return _Pars; } }
		/// <summary>Returns the hash of the data to be signed.</summary>
		public string Data { get { return _Data; } }
		/// <summary>Returns the signed data.</summary>
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }

		/// <summary>
		/// Not set or read in this class. Its value is whatever the creator of the object assigned.
		/// </summary>
		internal string Charset;
	}
}
