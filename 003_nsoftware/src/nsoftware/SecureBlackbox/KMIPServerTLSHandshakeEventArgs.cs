using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerTLSHandshake event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerTLSHandshake event.
	/// </remarks>
	public class KMIPServerTLSHandshakeEventArgs : System.EventArgs {

		internal String Charset;
		internal long _ConnectionID;
		internal String _ServerName;
		/// <summary>
		/// Starts false, so the handshake goes on unless the handler sets it to true.
		/// </summary>
		internal bool _Abort;

		/// <summary>
		///   Contains a numeric connection identifier.
		/// </summary>
		/// <remarks>
		///   A numeric connection identifier, unique to this connection.
		/// </remarks>
		public long ConnectionID { get {return _ConnectionID;} }
		/// <summary>
		///   Contains the server name indicated by the client, if the client has provided it.
		/// </summary>
		/// <remarks>
		///   This property contains the server name value sent by the client in the TLS
		///   handshake.
		///   This is often used by servers to find the individual virtual server configuration
		///   corresponding to the name the client talks to.
		/// </remarks>
		public String ServerName { get {return _ServerName;} }
		/// <summary>
		///   Allows to terminate the TLS connection.
		/// </summary>
		/// <remarks>
		///   This property allows to terminate the TLS connection being currently processed
		///   while TLS handshake is in progress.
		/// </remarks>
		public bool Abort {
			// Setting this to true ends the connection during the handshake.
			get { return _Abort; }
			set { _Abort = value; }
		}

		public KMIPServerTLSHandshakeEventArgs() { }

	}

}
