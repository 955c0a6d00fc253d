/*
 * Carries data about a created assertion. The connection ID, origin code and type are read-only,
 * while Content has a public setter. The internal fields are filled by code in the same assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverAssertionCreatedEventArgs : EventArgs {

internal string Charset = null;

internal long _ConnectionID = 0;
public long ConnectionID
{
    get { return _ConnectionID; }
}
internal int _AssertionOrigin = 0;
public int AssertionOrigin
{
    get { return _AssertionOrigin; }
}
internal string _AssertionType = null;
public string AssertionType
{
    get { return _AssertionType; }
}
internal string _Content = null;
public string Content
{
    get { return _Content; }
    set { _Content = value; }
}

}
}
