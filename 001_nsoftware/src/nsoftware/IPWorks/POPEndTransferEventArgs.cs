/*
 * Event data carrying the direction of a finished transfer as a read-only integer.
 */
using System;
using System.Security;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
public class POPEndTransferEventArgs : EventArgs {
internal string Charset;
internal int _Direction;
public int Direction {
 get {
  return _Direction;
 }
}

}
}
