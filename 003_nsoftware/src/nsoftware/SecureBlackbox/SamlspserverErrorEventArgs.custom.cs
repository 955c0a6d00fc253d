/*
 * Carries a read-only error code and description, which stay zero and null until the internal
 * fields are set.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverErrorEventArgs : EventArgs {

internal string Charset = null;

internal int _ErrorCode = 0;
public int ErrorCode
{
    get { return _ErrorCode; }
}
internal string _Description = null;
public string Description
{
    get { return _Description; }
}

}
}
