/*
 * Passes Host and Hint to handlers as read-only strings taken from internal fields.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientTLSPSKEventArgs : EventArgs
	{
        internal string Charset;

        internal string _Host;
        internal string _Hint;

        public string Host { get { return _Host; } }
        public string Hint { get { return _Hint; } }
	}
}
