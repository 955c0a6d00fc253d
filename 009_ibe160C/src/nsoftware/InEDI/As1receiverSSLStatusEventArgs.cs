using System;

namespace nsoftware.InEDI {
  /// <summary>
  /// Carries one provider message per event; it stays null unless the component sets it.
  /// </summary>
  public class As1receiverSSLStatusEventArgs : EventArgs {

    ///<summary>Message contains the message from the SSL provider.</summary>
    public string Message { 
      get {
        return _Message;
      }
    }
    internal string _Message = null;

    public As1receiverSSLStatusEventArgs() {}
    internal string Charset = null;
  }
}
