/*
 * Marks the start of a transfer; its read-only Direction can be set only inside this assembly.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapStartTransferEventArgs : EventArgs {

  internal String Charset = null;

    public int Direction {
      get { return _Direction; } 
    }
    internal int _Direction = 0;

    public ImapStartTransferEventArgs() { }

  }
}
