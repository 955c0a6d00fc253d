/*
 * Event data that exposes only the transfer direction, as a read-only integer.
 */
using System;

namespace nsoftware.async.IPWorks {
  public class FilemailerStartTransferEventArgs : EventArgs {
    internal string Charset = null;

    internal int _Direction = (int) 0;
    public int Direction {
      get { return _Direction; }
    }

  }
}
