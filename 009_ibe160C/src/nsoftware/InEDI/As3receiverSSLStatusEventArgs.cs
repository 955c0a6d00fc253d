/*
 * Event data holding a single read-only SSL status message string.
 */
namespace nsoftware.InEDI {
  using System;

  public class As3receiverSSLStatusEventArgs : System.EventArgs {
    internal string Charset = null;

    public string Message {get {return _Message;}}
    internal string _Message = null;

  }
}
