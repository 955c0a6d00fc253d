using System;

namespace nsoftware.SecureBlackbox{ 
	/// <summary>
	/// Accept is the only output; a handler leaving it unchanged keeps whatever value the component
	/// preset.
	/// </summary>
	public class OCSPServerTLSCertValidateEventArgs : EventArgs {
		internal String Charset;
		internal long _ConnectionID;
		internal bool _Accept;
		/// <summary>
		///   An id uniquely identifying the connection.
		/// </summary>
		public long ConnectionID
		{
			get
			{
				return _ConnectionID;
			}
		}

		/// <summary>
		///   Indicates whether the client certificate should be accepted.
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
