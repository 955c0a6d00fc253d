/*
 * Carries a resource request for a connection. The connection ID and URL are read-only. The
 * ResProtected and ResSpecial flags (false by default) and the Action integer (zero by default)
 * are settable.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverResourceRequestEventArgs : EventArgs {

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
internal bool _ResProtected = false;
public bool ResProtected
{
    get { return _ResProtected; }
    set { _ResProtected = value; }
}
internal bool _ResSpecial = false;
public bool ResSpecial
{
    get { return _ResSpecial; }
    set { _ResSpecial = value; }
}
internal int _Action = 0;
public int Action
{
    get { return _Action; }
    set { _Action = value; }
}

}
}
