/*
 * Event data naming a host, with an Abort flag that a handler may set.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthTLSHandshakeEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _Host;
		internal bool _Abort;
		public string Host
		{
			get { return _Host; }
		}
		public bool Abort
		{
			get { return _Abort; }
			set
			{
				_Abort = value;
			}
		}
	}
}
