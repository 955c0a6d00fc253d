using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the TLSEstablished event of HTTPServer. 
	/// </summary>
	public class HTTPServerTLSEstablishedEventArgs : EventArgs
	{
		internal string Charset;
		/// <summary>
		/// Raised once the TLS session is up on this connection.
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
