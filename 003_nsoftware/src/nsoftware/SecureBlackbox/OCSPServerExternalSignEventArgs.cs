using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// The handler computes a signature over Data and returns it in SignedData, the only writable
	/// member.
	/// </summary>
	public class OCSPServerExternalSignEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
    /// <summary>
    /// Pairs a signature with its request when several signings may be in flight.
    /// </summary>
    internal String _OperationId;
    internal String _HashAlgorithm;
    /// <summary>
    /// Passed through as a string; any encoding of the parameters is up to the application.
    /// </summary>
    internal String _Pars;
    internal String _Data;
		/// <summary>
		/// Stays null unless the handler assigns it.
		/// </summary>
		internal string _SignedData;
		/// <summary>
		///   An id uniquely identifying the connection.
		/// </summary>
		public long ConnectionID
		{
			get
			{
				return _ConnectionID;
			}
		}

		/// <summary>
		///   An opaque parameter uniquely identifying the signing operation.
		/// </summary>
		public string OperationId
		{
			get
			{
				return _OperationId;
			}
		}

		/// <summary>
		///   The hash function suggested by the server.
		/// </summary>
		public string HashAlgorithm
		{
			get
			{
				return _HashAlgorithm;
			}
		}

		/// <summary>
		///   Algorithm-specific parameters required to compute the signature.
		/// </summary>
		/// <remarks>
		///   Applications making use of this parameter should take care of encoding and decoding of signature parameters as required by their cryptographic algorithms.
		/// </remarks>
		public string Pars
		{
			get
			{
				return _Pars;
			}
		}

		/// <summary>
		///   The data being signed.
		/// </summary>
		public string Data
		{
			get
			{
				return _Data;
			}
		}

		/// <summary>
		///   The computed signature returned by the application.
		/// </summary>
		public string SignedData
		{
			get
			{
				return _SignedData;
			}
			set
			{
				_SignedData = value;
			}
		}

	}
}
