/*
 * Event data holding only a host name, read-only outside the assembly.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthTLSShutdownEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _Host;
		public string Host
		{
			get { return _Host; }
		}
	}
}
