/*
 * Carries data about an assertion received on a connection. ConnectionID and AssertionOrigin are
 * read-only, and Content has a public setter so it can be changed.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverAssertionReceivedEventArgs : EventArgs {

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
internal string _Content = null;
public string Content
{
    get { return _Content; }
    set { _Content = value; }
}

}
}
