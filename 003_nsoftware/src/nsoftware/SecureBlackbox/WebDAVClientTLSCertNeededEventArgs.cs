/*
 * Gives handlers the Host and CANames strings, both read-only and set through internal fields.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientTLSCertNeededEventArgs : EventArgs
	{
        internal string Charset;

        internal string _Host;
        internal string _CANames;

        public string Host { get { return _Host; } }
        public string CANames { get { return _CANames; } }
	}
}
