using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the TLSPSK event of HTTPServer. 
	/// </summary>
	public class HTTPServerTLSPSKEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		internal string _Identity;
		/// <summary>
		/// The handler supplies the key that matches Identity.
		/// </summary>
		internal string _PSK;
		/// <summary>
		/// Writable, so the handler may also fill in the ciphersuite.
		/// </summary>
		internal string _Ciphersuite;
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
		/// PSK identity provided by the server. 
		/// </summary>
		public string Identity 
		{
			get
			{
				return _Identity;
			}
		}
		/// <summary>
		/// PSK to provide to the server. 
		/// </summary>
		public string PSK 
		{
			get
			{
				return _PSK;
			}
			set
			{
				_PSK = value;
			}
		}
		/// <summary>
		/// Negotiated ciphersuite. 
		/// </summary>
		public string Ciphersuite 
		{
			get
			{
				return _Ciphersuite;
			}
			set
			{
				_Ciphersuite = value;
			}
		}
	}
}
