/*
 * Reports transfer progress through read-only Direction, BytesTransferred, PercentDone and Text.
 * The byte count is a long, so large transfers fit, while PercentDone is an int.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapTransferEventArgs : EventArgs {

  internal String Charset = null;

    public int Direction {
      get { return _Direction; } 
    }
    internal int _Direction = 0;

    public long BytesTransferred {
      get { return _BytesTransferred; } 
    }
    internal long _BytesTransferred = 0;

    public int PercentDone {
      get { return _PercentDone; } 
    }
    internal int _PercentDone = 0;

    public string Text {
      get { return _Text; } 
    }
    internal string _Text = null;

    public ImapTransferEventArgs() { }

  }
}
