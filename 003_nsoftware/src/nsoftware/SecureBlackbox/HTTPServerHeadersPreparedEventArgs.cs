using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the HeadersPrepared event of HTTPServer. 
	/// </summary>
	public class HTTPServerHeadersPreparedEventArgs : EventArgs
	{
		internal string Charset;
		/// <summary>
		/// Raised once the response headers are prepared, before they are sent.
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
