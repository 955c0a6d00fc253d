using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the Data event of HTTPServer. 
	/// </summary>
	public class HTTPServerDataEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// Holds only the chunk just received; the body may arrive across several events.
		/// </summary>
		internal byte[] _Buffer;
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
		/// Data chunk received. 
		/// </summary>
		public byte[] Buffer 
		{
			get
			{
				return _Buffer;
			}
		}
	}
}
