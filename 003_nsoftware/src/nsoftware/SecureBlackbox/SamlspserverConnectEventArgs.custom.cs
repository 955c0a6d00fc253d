/*
 * Carries the connection ID and the remote address and port of a new connection, all read-only and
 * set only through the internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverConnectEventArgs : EventArgs {

internal string Charset = null;

internal long _ConnectionId = 0;
public long ConnectionId
{
    get { return _ConnectionId; }
}
internal string _RemoteAddress = null;
public string RemoteAddress
{
    get { return _RemoteAddress; }
}
internal int _RemotePort = 0;
public int RemotePort
{
    get { return _RemotePort; }
}

}
}
