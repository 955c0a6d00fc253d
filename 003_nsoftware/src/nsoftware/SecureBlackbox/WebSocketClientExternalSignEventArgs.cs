namespace nsoftware.SecureBlackbox {
  using System;

  using nsoftware.SecureBlackbox;

	/// <summary>
	/// The only writable member is SignedData; the handler reads the request and writes the result
	/// back.
	/// </summary>
	public class WebSocketClientExternalSignEventArgs : EventArgs {

		internal string Charset;
		/// <summary>
		/// Lets the handler match this request with its signing operation.
		/// </summary>
		internal string _OperationId;
		internal string _HashAlgorithm;
		internal string _Pars;
		internal string _Data;
		internal string _SignedData;

		/// <summary>Unique identifier of the operation.</summary>
		public string OperationId {
			get { return _OperationId; }
		}

		/// <summary>Hash algorithm to be used.</summary>
		public string HashAlgorithm {
			get { return _HashAlgorithm; }
		}

		/// <summary>Additional parameters of the operation.</summary>
		public string Pars {
			get { return _Pars; }
		}

		/// <summary>Data that should be signed.</summary>
		public string Data {
			get { return _Data; }
		}

		/// <summary>Signed data.</summary>
		public string SignedData {
			get { return _SignedData; }
			set { _SignedData = value; }
		}

		/// <summary>Creates a new WebSocketClientExternalSignEventArgs</summary>
		public WebSocketClientExternalSignEventArgs() {

		}
	}
}
