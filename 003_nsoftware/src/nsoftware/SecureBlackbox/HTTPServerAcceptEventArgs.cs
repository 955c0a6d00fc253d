using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the Accept event of HTTPServer. 
	/// </summary>
	public class HTTPServerAcceptEventArgs : EventArgs
	{
		internal string Charset;
		internal string _RemoteAddress;
		internal int _RemotePort;
		/// <summary>
		/// The handler sets this; the connection is kept or dropped by its final value.
		/// </summary>
		internal bool _Accept;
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
		/// <summary>
		/// Initially set to true, set to false to reject the connection. 
		/// </summary>
		public bool Accept 
		{
			get
			{
				return _Accept;
			}
			set
			{
				_Accept = value;
			}
		}
	}
}
