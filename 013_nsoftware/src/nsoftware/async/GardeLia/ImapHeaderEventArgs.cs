/*
 * Delivers one header to handlers as a read-only Field and Value pair; both are null until
 * internal code fills them in.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapHeaderEventArgs : EventArgs {

  internal String Charset = null;

    public string Field {
      get { return _Field; } 
    }
    internal string _Field = null;

    public string Value {
      get { return _Value; } 
    }
    internal string _Value = null;

    public ImapHeaderEventArgs() { }
  }
}
