/*
 * Hands a handler the remote address and port, both read-only outside the assembly. The handler
 * returns its answer through the writable Accept property.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerAcceptEventArgs : EventArgs
    {
		internal string Charset;
		internal string _RemoteAddress;
		internal int _RemotePort;
		internal bool _Accept;
		public string RemoteAddress { get { return _RemoteAddress; } }
		public int RemotePort { get { return _RemotePort; } }
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
    }
}
