/*
 * Payload with no public data; its internal Charset defaults to null.
 */
using System;

namespace nsoftware.InEDI {
  public class As1receiverStartTransferEventArgs : EventArgs {
    public As1receiverStartTransferEventArgs() {}
    internal string Charset = null;
  }
}
