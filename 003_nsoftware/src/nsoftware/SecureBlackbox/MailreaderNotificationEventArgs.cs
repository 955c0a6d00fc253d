/*
 * Event data pairing an event identifier with a parameter string, both read-only for handlers and
 * null until set internally.
 */
using System;
using sbx220w;
namespace nsoftware.SecureBlackbox {
  public class MailreaderNotificationEventArgs : EventArgs {
    internal string Charset = null;
    internal string _EventID = null;
    public string EventID {
      get {
        return _EventID;
      }
    }    
    internal string _EventParam = null;
    public string EventParam {
      get {
        return _EventParam;
      }
    }    
  }
}
