/*
 * Gives handlers the Host read-only and lets them set Abort to pass a decision back.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientTLSHandshakeEventArgs : EventArgs
	{
        internal string Charset;

        internal string _Host;

        internal bool _Abort;

        public string Host { get { return _Host; } }
        public bool Abort { get { return _Abort; } set { _Abort = value; } }
	}
}
