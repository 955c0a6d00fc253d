/*
 * Event data giving the server host and IP as read-only strings, plus an Accept flag a handler can
 * set.
 */
namespace nsoftware.SecureBlackbox
{
	using System;

	public class ImapclientTLSCertValidateEventArgs : System.EventArgs
	{
		internal string Charset = null;
				internal string _ServerHost = null;
				internal string _ServerIP = null;
				internal bool _Accept = false;

		public String ServerHost       { get { return _ServerHost; } }
		public String ServerIP       { get { return _ServerIP; } }
		/// <summary>
		/// Starts as false and changes only when a handler assigns it.
		/// </summary>
		public bool Accept       { 
			get { return _Accept; }
			set { _Accept = value; }
		}


	}
}
