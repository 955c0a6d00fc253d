/*
 * Carries data for an accept event. The remote address and port are read-only to handlers, while
 * the Accept flag, false by default, is settable.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverAcceptEventArgs : EventArgs {

internal string Charset = null;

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
internal bool _Accept = false;
public bool Accept
{
    get { return _Accept; }
    set { _Accept = value; }
}

}
}
