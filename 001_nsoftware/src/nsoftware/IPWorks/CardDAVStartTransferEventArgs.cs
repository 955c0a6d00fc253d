/*
 * Holds the direction integer for a transfer that is starting, exposed read-only.
 */
namespace nsoftware.IPWorks {
  using System;
  using nsoftware.Async;
  public class CardDAVStartTransferEventArgs : EventArgs {

    internal int _Direction;

    public int Direction { get { return _Direction; } }

    internal string Charset;

    public CardDAVStartTransferEventArgs() {  }
  }
}
