/*
 * Carries the connection ID and user name of an established session, both read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverSessionEstablishedEventArgs : EventArgs {

internal string Charset = null;

internal long _ConnectionID = 0;
public long ConnectionID
{
    get { return _ConnectionID; }
}
internal string _Username = null;
public string Username
{
    get { return _Username; }
}

}
}
