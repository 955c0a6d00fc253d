/*
 * Carries a notification as two strings, an event ID and a parameter. Both are read-only to the
 * handler and are set through internal fields.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierNotificationEventArgs : EventArgs {
    internal string Charset = null;
internal string _EventID = null;
internal string _EventParam = null;


public string EventID {
  get {
    return _EventID;
  }
}

public string EventParam {
  get {
    return _EventParam;
  }
}


  }
}
