using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the TLSHandshake event of HTTPServer. 
	/// </summary>
	public class HTTPServerTLSHandshakeEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Host name the client asked for, usable to choose a certificate.
		/// </summary>
		internal string _ServerName;
		/// <summary>
		/// Stays false unless the handler sets it.
		/// </summary>
		internal bool _Abort;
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
		/// Name of the server, from the ServerName&apos;s extension. 
		/// </summary>
		public string ServerName 
		{
			get
			{
				return _ServerName;
			}
		}
		/// <summary>
		/// Initially set to false. Set to true to prevent session resumption. 
		/// </summary>
		public bool Abort 
		{
			get
			{
				return _Abort;
			}
			set
			{
				_Abort = value;
			}
		}
	}
}
