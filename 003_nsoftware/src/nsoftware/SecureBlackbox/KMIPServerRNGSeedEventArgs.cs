using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerRNGSeed event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerRNGSeed event.
	/// </remarks>
	public class KMIPServerRNGSeedEventArgs : System.EventArgs {

		/// <summary>
		/// The Data array is exposed by reference, so a handler can change its contents but cannot
		/// replace the array.
		/// </summary>
		internal String Charset;
		internal long _ConnectionId;
		internal byte[] _Data;
		/// <summary>
		/// Starts at 0. It is not checked against Data.Length, so a value larger than the buffer is
		/// kept as given.
		/// </summary>
		internal int _BytesUsed;
		/// <summary>
		/// Defaults to 0, which means success. A handler that ignores the seed still reports
		/// success.
		/// </summary>
		internal int _OperationStatus;

		/// <summary>
		///   Contains a numeric connection identifier.
		/// </summary>
		/// <remarks>
		///   Contains a numeric identifier of a KMIP client connection.
		/// </remarks>
		public long ConnectionId { get {return _ConnectionId;} }
		/// <summary>
		///   Data being injected into the random number generator.
		/// </summary>
		/// <remarks>
		///   This property stores data being submitted to the random number generator. In many
		///   cases, the random number generator can be unsuitable for use until it has been
		///   seeded and stirred inside with fresh entropy.
		/// </remarks>
		public byte[] Data { get {return _Data;} }
		/// <summary>
		///   Indicates the number of bytes read from the Data buffer.
		/// </summary>
		/// <remarks>
		///   The handler implementations can use this property to indicate the number of
		///   entropy bytes they have used from the Data buffer.
		/// </remarks>
		public int BytesUsed {
			get { return _BytesUsed; }
			set { _BytesUsed = value; }
		}
		/// <summary>
		///   Indicates the status of the requested operation.
		/// </summary>
		/// <remarks>
		///   The requested operation may succeed if this property is set to 0, that is default.
		///   If the value 1 is assigned instead, the operation will be considered failed, which
		///   may alter further KMIP handling.
		/// </remarks>
		public int OperationStatus {
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public KMIPServerRNGSeedEventArgs() { }

	}

}
