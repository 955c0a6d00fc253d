/*
 * Carries the connection ID and URL of a resource being opened, both read-only, and a settable
 * OperationStatus integer that starts at zero.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverResourceOpenEventArgs : EventArgs {

internal string Charset = null;

internal long _ConnectionID = 0;
public long ConnectionID
{
    get { return _ConnectionID; }
}
internal string _URL = null;
public string URL
{
    get { return _URL; }
}
internal int _OperationStatus = 0;
public int OperationStatus
{
    get { return _OperationStatus; }
    set { _OperationStatus = value; }
}

}
}
