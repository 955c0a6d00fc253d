/*
 * Holds an event identifier and its parameter string for a CRL manager notification; handlers can
 * only read both.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class CrlmanagerNotificationEventArgs : EventArgs {
  internal string Charset = null;
internal string    _EventID    = null;
public string 		EventID {
  get { return _EventID; }
}

internal string    _EventParam    = null;
public string 		EventParam {
  get { return _EventParam; }
}

public CrlmanagerNotificationEventArgs() {}
}

}
