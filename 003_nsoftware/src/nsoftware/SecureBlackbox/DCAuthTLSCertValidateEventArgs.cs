/*
 * Event data carrying the server host and IP as strings, with a writable Accept flag as the only
 * value a handler can change.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthTLSCertValidateEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _ServerHost;
		internal string _ServerIP;
		internal bool _Accept;
		public string ServerHost
		{
			get { return _ServerHost; }
		}
		public string ServerIP
		{
			get { return _ServerIP; }
		}
		public bool Accept
		{
			get { return _Accept; }
			set
			{
				_Accept = value;
			}
		}
	}
}
