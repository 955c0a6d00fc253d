/*
 * Passes an error to handlers as read-only ErrorCode and Description, which stay 0 and null until
 * this assembly sets them.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapErrorEventArgs : EventArgs {

  internal String Charset = null;

    public int ErrorCode {
      get { return _ErrorCode; } 
    }
    internal int _ErrorCode = 0;

    public String Description {
      get { return _Description; } 
    }
    internal String _Description = null;

    public ImapErrorEventArgs() { }

  }
}
