/*
 * Carries one integer Direction, read-only publicly and set only within the assembly.
 */
using System;

namespace nsoftware.IPWorks {
  public class FtpStartTransferEventArgs : EventArgs {
  internal string Charset = null;
    internal int _Direction;
    public int Direction {
      get {
        return _Direction;
      }
    }


  }
}
