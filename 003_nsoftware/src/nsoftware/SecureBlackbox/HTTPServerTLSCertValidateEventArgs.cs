using System;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Arguments of the TLSCertValidate event of HTTPServer. 
	/// </summary>
	public class HTTPServerTLSCertValidateEventArgs : EventArgs
	{
		internal string Charset;
		internal long _ConnectionID;
		/// <summary>
		/// The handler's final value decides whether the client certificate is accepted.
		/// </summary>
		internal bool _Accept;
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
		/// Indicates whether to accept the certificate. 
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
