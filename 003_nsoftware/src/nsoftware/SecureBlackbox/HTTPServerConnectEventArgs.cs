using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the Connect event of HTTPServer. 
	/// </summary>
	public class HTTPServerConnectEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		internal string _RemoteAddress;
		/// <summary>
		/// Connection identity only; nothing here can be changed by the handler.
		/// </summary>
		internal int _RemotePort;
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
		/// Remote client address. 
		/// </summary>
		public string RemoteAddress 
		{
			get
			{
				return _RemoteAddress;
			}
		}
		/// <summary>
		/// Remote client TCP port. 
		/// </summary>
		public int RemotePort 
		{
			get
			{
				return _RemotePort;
			}
		}
	}
}
