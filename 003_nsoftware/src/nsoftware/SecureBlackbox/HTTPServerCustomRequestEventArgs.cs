using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the CustomRequest event of HTTPServer. 
	/// </summary>
	public class HTTPServerCustomRequestEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		internal string _URI;
		internal string _HTTPMethod;
		/// <summary>
		/// The handler sets this to report whether it served the request itself.
		/// </summary>
		internal bool _Handled;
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
		/// HTTP method used to issue the request. 
		/// </summary>
		public string HTTPMethod 
		{
			get
			{
				return _HTTPMethod;
			}
		}
		/// <summary>
		/// Fill this parameter with the request handling status. 
		/// </summary>
		public bool Handled 
		{
			get
			{
				return _Handled;
			}
			set
			{
				_Handled = value;
			}
		}
	}
}
