/*
 * Carries the connection ID of a metadata request and a settable Metadata string, which is null
 * unless assigned.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverMetadataRequestEventArgs : EventArgs {

internal string Charset = null;

internal long _ConnectionID = 0;
public long ConnectionID
{
    get { return _ConnectionID; }
}
internal string _Metadata = null;
public string Metadata
{
    get { return _Metadata; }
    set { _Metadata = value; }
}

}
}
