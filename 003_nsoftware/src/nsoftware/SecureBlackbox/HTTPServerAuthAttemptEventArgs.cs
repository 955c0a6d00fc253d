using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the AuthAttempt event of HTTPServer. 
	/// </summary>
	public class HTTPServerAuthAttemptEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		internal string _HTTPMethod;
		internal string _URI;
		internal string _AuthMethod;
		internal string _Username;
		/// <summary>
		/// Carries the client's password as plain text; keep it out of logs.
		/// </summary>
		internal string _Password;
		/// <summary>
		/// Stays false unless a handler grants the request, so an unhandled attempt is refused.
		/// </summary>
		internal bool _Allow;
		/// <summary>
		/// Transport assigned ID. 
		/// </summary>
		public long ConnectionID 
		{
			get
			{
				return _ConnectionID;
			}
		}
		/// <summary>
		/// HTTP method used for the request being handled. 
		/// </summary>
		public string HTTPMethod 
		{
			get
			{
				return _HTTPMethod;
			}
		}
		/// <summary>
		/// Requested resource URI. 
		/// </summary>
		public string URI 
		{
			get
			{
				return _URI;
			}
		}
		/// <summary>
		/// Used authentication method (Basic, Digest, OAuth). 
		/// </summary>
		public string AuthMethod 
		{
			get
			{
				return _AuthMethod;
			}
		}
		/// <summary>
		/// Name of the client. 
		/// </summary>
		public string Username 
		{
			get
			{
				return _Username;
			}
		}
		/// <summary>
		/// Client&apos;s password. 
		/// </summary>
		public string Password 
		{
			get
			{
				return _Password;
			}
		}
		/// <summary>
		/// Initially set to false, set to true to allow the request. 
		/// </summary>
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
