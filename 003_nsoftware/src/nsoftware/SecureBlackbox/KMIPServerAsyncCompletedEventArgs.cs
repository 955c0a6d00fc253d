using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the AsyncCompleted event.
	/// </summary>
	/// <remarks>
	///   Provides data for the AsyncCompleted event.
	/// </remarks>
	public class KMIPServerAsyncCompletedEventArgs : System.EventArgs {

		/// <summary>
		/// Unlike the other types, this one has no Charset field and no connection identifier, and
		/// both values are read-only for handlers.
		/// </summary>
		internal int _ErrorCode;
		internal String _Description;

		/// <summary>
		///   The error code completely describing any errors that occurred during the operation.
		/// </summary>
		public int ErrorCode { get {return _ErrorCode;} }
		/// <summary>
		///   The error message completely describing any errors that occurred during the operation.
		/// </summary>
		public String Description { get {return _Description;} }

		public KMIPServerAsyncCompletedEventArgs() { }

	}

}
