using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// All fields are read-only to handlers; the error cannot be suppressed or changed through
	/// these args.
	/// </summary>
	public class OCSPServerErrorEventArgs : EventArgs {
		internal String Charset;
		/// <summary>
		/// Spelled ConnectionId here, unlike ConnectionID in most sibling classes.
		/// </summary>
		internal long _ConnectionId;
		internal int _ErrorCode;
		/// <summary>
		/// When true, no further traffic should be expected on this connection.
		/// </summary>
		internal bool _Fatal;
		internal bool _Remote;
    internal String _Description;
		/// <summary>
		///   The id of the server connection the error occured in.
		/// </summary>
		public long ConnectionId
		{
			get
			{
				return _ConnectionId;
			}
		}

		/// <summary>
		///   An error code, or a TLS alert code in case of a TLS alert.
		/// </summary>
		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}

		/// <summary>
		///   True if the error is fatal and the connection is being closed, false otherwise.
		/// </summary>
		public bool Fatal
		{
			get
			{
				return _Fatal;
			}
		}

		/// <summary>
		///   True if the error was received from the other side of the connection.
		/// </summary>
		public bool Remote
		{
			get
			{
				return _Remote;
			}
		}

		/// <summary>
		///   Error description, or a TLS alert description in case of a TLS alert.
		/// </summary>
		public string Description
		{
			get
			{
				return _Description;
			}
		}

	}
}
