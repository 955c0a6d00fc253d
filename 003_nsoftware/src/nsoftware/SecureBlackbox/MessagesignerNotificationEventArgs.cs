/*
 * Passes an event identifier and its parameter to handlers as read-only strings, both null until
 * assembly code sets the internal fields.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class MessagesignerNotificationEventArgs : System.EventArgs {

  
  
  public string EventID { get { return _EventID; } }
  public string EventParam { get { return _EventParam; } }
  internal string Charset = null;
  internal string _EventID = null;
  internal string _EventParam = null;
  public MessagesignerNotificationEventArgs() {}
}

}
