using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// The handler looks up a key for Identity and returns it in PSK.
	/// </summary>
	public class OCSPServerTLSPSKEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
    internal String _Identity;
		/// <summary>
		/// Null until a handler assigns it.
		/// </summary>
		internal string _PSK;
    /// <summary>
    /// Settable, so a handler may change the ciphersuite as well as read it.
    /// </summary>
    internal String _Ciphersuite;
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
		///   An identifier of the identity of the client.
		/// </summary>
		public string Identity
		{
			get
			{
				return _Identity;
			}
		}

		/// <summary>
		///   A preshared key to use for identifying the client.
		/// </summary>
		public string PSK
		{
			get
			{
				return _PSK;
			}
			set
			{
				_PSK = value;
			}
		}

		/// <summary>
		///   A negotiated ciphersuite.
		/// </summary>
		public string Ciphersuite
		{
			get
			{
				return _Ciphersuite;
			}
			set
			{
				_Ciphersuite = value;
			}
		}

	}
}
