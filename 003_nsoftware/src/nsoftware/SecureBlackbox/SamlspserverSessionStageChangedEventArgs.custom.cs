/*
 * Carries the connection ID, session and stage strings for a stage change; all three are
 * read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverSessionStageChangedEventArgs : EventArgs {

internal string Charset = null;

internal long _ConnectionID = 0;
public long ConnectionID
{
    get { return _ConnectionID; }
}
internal string _Session = null;
public string Session
{
    get { return _Session; }
}
internal string _Stage = null;
public string Stage
{
    get { return _Stage; }
}

}
}
