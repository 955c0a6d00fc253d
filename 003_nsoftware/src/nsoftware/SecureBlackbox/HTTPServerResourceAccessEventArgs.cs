using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the ResourceAccess event of HTTPServer. 
	/// </summary>
	public class HTTPServerResourceAccessEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		internal string _HTTPMethod;
		internal string _URI;
		/// <summary>
		/// Stays false unless a handler grants access to the resource.
		/// </summary>
		internal bool _Allow;
		/// <summary>
		/// When set, the client is told to repeat the request at this URI instead.
		/// </summary>
		internal string _RedirectURI;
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
		/// <summary>
		/// Set this parameter to the redirect URI to instruct the client to issue another request to the server. 
		/// </summary>
		public string RedirectURI 
		{
			get
			{
				return _RedirectURI;
			}
			set
			{
				_RedirectURI = value;
			}
		}
	}
}
