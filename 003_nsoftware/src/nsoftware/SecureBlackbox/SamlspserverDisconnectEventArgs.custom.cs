/*
 * Carries the read-only ID of the connection that was disconnected.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverDisconnectEventArgs : EventArgs {

internal string Charset = null;

internal long _ConnectionID = 0;
public long ConnectionID
{
    get { return _ConnectionID; }
}

}
}
