/*
 * Carries the read-only ID of the connection whose resource is closed.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverResourceCloseEventArgs : EventArgs {

internal string Charset = null;

internal long _ConnectionID = 0;
public long ConnectionID
{
    get { return _ConnectionID; }
}

}
}
