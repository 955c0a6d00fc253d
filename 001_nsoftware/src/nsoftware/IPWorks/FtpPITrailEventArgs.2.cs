/*
 * Pairs an integer Direction with a Message string, each exposed read-only over a field only the
 * assembly can set.
 */
using System;

namespace nsoftware.IPWorks {
  public class FtpPITrailEventArgs : EventArgs {
  internal string Charset = null;
    internal int _Direction;
    public int Direction {
      get {
        return _Direction;
      }
    }

    internal string _Message;
    public string Message {
      get {
        return _Message;
      }
    }


  }
}
