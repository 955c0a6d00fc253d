/*
 * Reports Host, Version, Ciphersuite and ConnectionId read-only, with Abort writable for the
 * handler's reply.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientTLSEstablishedEventArgs : EventArgs
	{
        internal string Charset;

        internal string _Host;
        internal string _Version;
        internal string _Ciphersuite;
        internal byte[] _ConnectionId;

        internal bool _Abort;

        public string Host { get { return _Host; } }
        public string Version { get { return _Version; } }
        public string Ciphersuite { get { return _Ciphersuite; } }
        /// <summary>
        /// Returns the stored array itself rather than a copy, so a handler that changes its bytes
        /// changes the field.
        /// </summary>
        public byte[] ConnectionId { get { return _ConnectionId; } }
        public bool Abort { get { return _Abort; } set { _Abort = value; } }
	}
}
