/*
 * Carries a single integer Direction, readable publicly and settable only within the assembly.
 */
using System;

namespace nsoftware.IPWorks {
  public class FtpEndTransferEventArgs : EventArgs {
  internal string Charset = null;
    internal int _Direction;
    public int Direction {
      get {
        return _Direction;
      }
    }


  }
}
