using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerTLSShutdown event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerTLSShutdown event.
	/// </remarks>
	public class KMIPServerTLSShutdownEventArgs : System.EventArgs {

		/// <summary>
		/// Carries only the connection identifier, once the connection is shutting down. There is
		/// no output field.
		/// </summary>
		internal String Charset;
		internal long _ConnectionID;

		/// <summary>
		///   Contains a numeric connection identifier.
		/// </summary>
		/// <remarks>
		///   A numeric connection identifier, unique to this connection.
		/// </remarks>
		public long ConnectionID { get {return _ConnectionID;} }

		public KMIPServerTLSShutdownEventArgs() { }

	}

}
