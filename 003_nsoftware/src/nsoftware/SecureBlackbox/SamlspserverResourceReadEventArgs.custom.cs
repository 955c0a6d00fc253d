/*
 * Carries the connection ID and the requested Size of a resource read, both read-only, plus a
 * settable OperationStatus that starts at zero.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverResourceReadEventArgs : EventArgs {

internal string Charset = null;

internal long _ConnectionID = 0;
public long ConnectionID
{
    get { return _ConnectionID; }
}
internal int _Size = 0;
public int Size
{
    get { return _Size; }
}
internal int _OperationStatus = 0;
public int OperationStatus
{
    get { return _OperationStatus; }
    set { _OperationStatus = value; }
}

}
}
