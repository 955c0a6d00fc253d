/*
 * Carries a new connection's ID, remote address and port, all read-only; the ID property here is
 * spelled ConnectionId, not ConnectionID.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerConnectEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionId;
    internal string _RemoteAddress;
    internal int _RemotePort;

    public long ConnectionId{
      get { return _ConnectionId; }
    }

    public string RemoteAddress{
      get { return _RemoteAddress; }
    }

    public int RemotePort{
      get { return _RemotePort; }
    }
  }
}
