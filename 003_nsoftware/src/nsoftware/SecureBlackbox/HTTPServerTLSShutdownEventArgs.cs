using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the TLSShutdown event of HTTPServer. 
	/// </summary>
	public class HTTPServerTLSShutdownEventArgs : EventArgs
	{
		internal string Charset;
		/// <summary>
		/// Raised when the TLS session on this connection is shut down.
		/// </summary>
		internal long _ConnectionID;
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
	}
}
