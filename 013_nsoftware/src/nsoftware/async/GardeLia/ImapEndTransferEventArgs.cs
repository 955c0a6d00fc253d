/*
 * Reports the end of a transfer; its read-only Direction can be set only inside this assembly.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapEndTransferEventArgs : EventArgs {

  internal String Charset = null;

    public int Direction {
      get { return _Direction; } 
    }
    internal int _Direction = 0;

    public ImapEndTransferEventArgs() { }

  }
}
