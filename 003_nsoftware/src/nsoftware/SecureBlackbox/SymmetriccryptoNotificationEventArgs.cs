/*
 * Passes a notification's identifier and parameter to event handlers as read-only strings, both
 * null unless code in the same assembly assigns them.
 */
namespace nsoftware.SecureBlackbox {

  using System;

public class SymmetriccryptoNotificationEventArgs : EventArgs {
  public string EventID {
    get {
      return _EventID;
    }
  }
  internal string _EventID = null;
  
  public string EventParam {
    get {
      return _EventParam;
    }
  }
  internal string _EventParam = null;
  

  internal string Charset = null;

  public SymmetriccryptoNotificationEventArgs() {
  }

}


}
