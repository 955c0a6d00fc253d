/*
 * Carries an event ID and a parameter string as read-only properties. Only code inside the
 * assembly can assign their internal backing fields.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  public class XMLVerifierNotificationEventArgs : EventArgs {
    internal string Charset;

    internal string _EventID;
    public string EventID{
      get { return _EventID; }
    }

    internal string _EventParam;
    public string EventParam{
      get { return _EventParam; }
    }
    public XMLVerifierNotificationEventArgs() {}
  }
}
