/*
 * Passes a Message to handlers during idle. Cancel is the only writable member, so a handler can
 * set it; it starts false.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapIdleInfoEventArgs : EventArgs {

  internal String Charset = null;

    public string Message {
      get { return _Message; } 
    }
    internal string _Message = null;

    public bool Cancel {
      get { return _Cancel; }
      set { _Cancel = value; }
    }
    internal bool _Cancel = false;

    public ImapIdleInfoEventArgs() { }
  }
}
