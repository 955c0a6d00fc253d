using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// Carries one authentication attempt; the handler decides the outcome through Allow, the only
	/// settable member.
	/// </summary>
	public class OCSPServerAuthAttemptEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
    internal String _HTTPMethod;
    internal String _URI;
    internal String _AuthMethod;
    internal String _Username;
		/// <summary>
		/// Held as plain text for the lifetime of this object, so handlers that keep the args also
		/// keep the password.
		/// </summary>
		internal string _Password;
		/// <summary>
		/// Starts false unless set by the component, so a handler that never assigns it leaves the
		/// attempt disallowed.
		/// </summary>
		internal bool _Allow;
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
		///   The HTTP request method used on the request.
		/// </summary>
		public string HTTPMethod
		{
			get
			{
				return _HTTPMethod;
			}
		}

		/// <summary>
		///   The URI of the request.
		/// </summary>
		public string URI
		{
			get
			{
				return _URI;
			}
		}

		/// <summary>
		///   The authentication method being used.
		/// </summary>
		/// <remarks>
		///   This can be Basic or Digest.
		/// </remarks>
		public string AuthMethod
		{
			get
			{
				return _AuthMethod;
			}
		}

		/// <summary>
		///   The username provided by the client.
		/// </summary>
		public string Username
		{
			get
			{
				return _Username;
			}
		}

		/// <summary>
		///   The password provided by the client.
		/// </summary>
		/// <remarks>
		///   This parameter is applicable to Basic authentication.
		///
		/// If the client has not provided a password, or if this module is using Digest authentication, an empty string is passed.
		/// </remarks>
		public string Password
		{
			get
			{
				return _Password;
			}
		}

		/// <summary>
		///   This flag determines whether authentication is allowed.
		/// </summary>
		/// <remarks>
		///   Set this parameter to <CODE>true</CODE> to allow authentication.
		/// </remarks>
		public bool Allow
		{
			get
			{
				return _Allow;
			}
			set
			{
				_Allow = value;
			}
		}

	}
}
