using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerRNGGenerate event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerRNGGenerate event.
	/// </remarks>
	public class KMIPServerRNGGenerateEventArgs : System.EventArgs {

		/// <summary>
		/// Only the requested length is passed in. No buffer is carried, so the random bytes do not
		/// travel through this object.
		/// </summary>
		internal String Charset;
		internal long _ConnectionId;
		/// <summary>
		/// This is the client's requested length and is taken as received. Zero or a negative value
		/// is not rejected here.
		/// </summary>
		internal int _DataLength;
		/// <summary>
		/// Defaults to 0, which means success, when the handler leaves it untouched.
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
		///   The length of random data block in bytes.
		/// </summary>
		/// <remarks>
		///   This property stores the length of a random data block requested by the client.
		/// </remarks>
		public int DataLength { get {return _DataLength;} }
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

		public KMIPServerRNGGenerateEventArgs() { }

	}

}
