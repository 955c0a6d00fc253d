/*
 * Passes only the Host string to handlers, read-only.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientTLSShutdownEventArgs : EventArgs
	{
        internal string Charset;

        internal string _Host;

        public string Host { get { return _Host; } }
	}
}
