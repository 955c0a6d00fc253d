/*
 * Carries a notification as an event ID string and a parameter string, both read-only.
 */
using System;

namespace nsoftware.SecureBlackbox
{
    public class SamlspserverNotificationEventArgs : EventArgs {

internal string Charset = null;

internal string _EventID = null;
public string EventID
{
    get { return _EventID; }
}
internal string _EventParam = null;
public string EventParam
{
    get { return _EventParam; }
}

}
}
