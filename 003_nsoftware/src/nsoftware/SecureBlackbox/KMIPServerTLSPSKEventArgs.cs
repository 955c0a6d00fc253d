using System;

namespace nsoftware.SecureBlackbox {
		/// <summary>
	///   Provides data for the KMIPServerTLSPSK event.
	/// </summary>
	/// <remarks>
	///   Provides data for the KMIPServerTLSPSK event.
	/// </remarks>
	public class KMIPServerTLSPSKEventArgs : System.EventArgs {

		internal String Charset;
		internal long _ConnectionID;
		internal String _Identity;
		/// <summary>
		/// Starts null, and the handler supplies it. The component takes ownership once the handler
		/// returns, so the handler should not keep using the value.
		/// </summary>
		internal String _PSK;
		/// <summary>
		/// Setter exposed, yet the ciphersuite is already negotiated when the event fires. It is
		/// meant to be checked before a PSK is supplied.
		/// </summary>
		internal String _Ciphersuite;

		/// <summary>
		///   Contains a numeric connection identifier.
		/// </summary>
		/// <remarks>
		///   A numeric connection identifier, unique to this connection.
		/// </remarks>
		public long ConnectionID { get {return _ConnectionID;} }
		/// <summary>
		///   Holds the identity submitted by the client in the client key exchange message.
		/// </summary>
		/// <remarks>
		///   This property holds the identity value that the client has submitted in the PSK
		///   client key exchange message.
		/// </remarks>
		public String Identity { get {return _Identity;} }
		/// <summary>
		///   Holds the PSK value.
		/// </summary>
		/// <remarks>
		///   Your code should supply a pre-shared key value in this property. The handler takes
		///   on the ownership of the data in all the cases, therefore no access to this data
		///   will be possible once your code has returned the control to the component.
		/// </remarks>
		public String PSK {
			get { return _PSK; }
			set { _PSK = value; }
		}
		/// <summary>
		///   Holds the negotiated ciphersuite.
		/// </summary>
		/// <remarks>
		///   This property specifies the ciphersuite negotiated on the connection in the
		///   IANA-friendly form. You may use this property inside your event handler to assure
		///   the negotiated cipher is deemed acceptable and PSK value can be provided.
		/// </remarks>
		public String Ciphersuite {
			get { return _Ciphersuite; }
			set { _Ciphersuite = value; }
		}

		public KMIPServerTLSPSKEventArgs() { }

	}

}
