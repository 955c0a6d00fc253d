/*
 * Empty event payload: only an internal Charset field, null unless set.
 */
using System;

namespace nsoftware.InEDI {
  public class As1receiverEndTransferEventArgs : EventArgs {
    public As1receiverEndTransferEventArgs() {}
    internal string Charset = null;
  }
}
