/*
 * Event data carrying the direction of a starting transfer as a read-only integer.
 */
using System;
using System.Security;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
public class POPStartTransferEventArgs : EventArgs {
internal string Charset;
internal int _Direction;
public int Direction {
 get {
  return _Direction;
 }
}

}
}
