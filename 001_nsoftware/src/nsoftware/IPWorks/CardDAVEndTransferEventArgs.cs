/*
 * Holds the direction integer for a finished transfer, exposed read-only.
 */
namespace nsoftware.IPWorks {
  using System;
  using nsoftware.Async;
  public class CardDAVEndTransferEventArgs : EventArgs {

    internal int _Direction;

    public int Direction { get { return _Direction; } }

    internal string Charset;

    public CardDAVEndTransferEventArgs() {  }
  }
}
