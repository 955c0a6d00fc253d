using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerTLSEstablished event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerTLSEstablished event.
	/// </remarks>
	public class KMIPServerTLSEstablishedEventArgs : System.EventArgs {

		/// <summary>
		/// This type carries only the connection identifier. It signals that the handshake has
		/// completed and has no output fields.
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

		public KMIPServerTLSEstablishedEventArgs() { }

	}

}
