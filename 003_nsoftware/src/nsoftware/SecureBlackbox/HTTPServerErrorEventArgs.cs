using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the Error event of HTTPServer. 
	/// </summary>
	public class HTTPServerErrorEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		internal int _ErrorCode;
		/// <summary>
		/// When true the connection is dropped whatever the handler does.
		/// </summary>
		internal bool _Fatal;
		/// <summary>
		/// Tells whether the alert came from the client rather than being raised locally.
		/// </summary>
		internal bool _Remote;
		internal string _Description;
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
		/// Error code. 
		/// </summary>
		public int ErrorCode 
		{
			get
			{
				return _ErrorCode;
			}
		}
		/// <summary>
		/// Determines whether the connection is to be dropped. 
		/// </summary>
		public bool Fatal 
		{
			get
			{
				return _Fatal;
			}
		}
		/// <summary>
		/// indicates whether the alert was received from the client. 
		/// </summary>
		public bool Remote 
		{
			get
			{
				return _Remote;
			}
		}
		/// <summary>
		/// Description of the error. 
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
