/*
 * Event data giving a host name and a CA names string, both read-only outside the assembly.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthTLSCertNeededEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _Host;
		internal string _CANames;
		public string Host
		{
			get { return _Host; }
		}
		public string CANames
		{
			get { return _CANames; }
		}
	}
}
