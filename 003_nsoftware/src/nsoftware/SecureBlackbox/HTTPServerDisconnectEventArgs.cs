using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the Disconnect event of HTTPServer. 
	/// </summary>
	public class HTTPServerDisconnectEventArgs : EventArgs
	{
		internal string Charset;
		/// <summary>
		/// Last event that carries this ConnectionID.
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
