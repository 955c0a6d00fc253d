/*
 * Exposes ServerHost and ServerIP read-only. Accept is writable, so a handler can hand its
 * decision back through it.
 */
using System;
namespace nsoftware.SecureBlackbox
{
	public class WebDAVClientTLSCertValidateEventArgs : EventArgs
	{
        internal string Charset;

        internal string _ServerHost;
        internal string _ServerIP;
        internal bool _Accept;

        public string ServerHost { get { return _ServerHost; } }
        public string ServerIP { get { return _ServerIP; } }
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}
}
