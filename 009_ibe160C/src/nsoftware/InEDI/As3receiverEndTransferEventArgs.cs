/*
 * Reports the end of a transfer, with its direction as a plain integer.
 */
namespace nsoftware.InEDI {
  using System;

  public class As3receiverEndTransferEventArgs : System.EventArgs {
    internal string Charset = null;

    public int Direction {get {return _Direction;}}
    internal int _Direction = 0;

  }
}
