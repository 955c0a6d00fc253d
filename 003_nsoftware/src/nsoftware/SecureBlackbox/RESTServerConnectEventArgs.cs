/*
 * Gives handlers a read-only view of a connection's ID, remote address and port. The backing
 * fields can only be assigned from inside the assembly.
 */
using System;
using Core;
namespace nsoftware.SecureBlackbox
{
    public class RESTServerConnectEventArgs : EventArgs
    {
		internal string Charset;
		internal long _ConnectionID;
		internal string _RemoteAddress;
		internal int _RemotePort;
		public long ConnectionID { get { return _ConnectionID; } }
		public string RemoteAddress { get { return _RemoteAddress; } }
		public int RemotePort { get { return _RemotePort; } }
    }
}
