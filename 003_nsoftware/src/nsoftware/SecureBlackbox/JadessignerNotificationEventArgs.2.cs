/*
 * Read-only event data that holds a notification's EventID and EventParam strings, both null until
 * the raising code fills the internal fields.
 */
using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  
  public class JadessignerNotificationEventArgs : EventArgs {

    internal String Charset = null;

    internal String _EventID = null;
    internal String _EventParam = null;
    public String EventID 
    { 
      get {
        return _EventID;
      }
    }
    public String EventParam 
    { 
      get {
        return _EventParam;
      }
    }

    public JadessignerNotificationEventArgs() {}
  }

}
