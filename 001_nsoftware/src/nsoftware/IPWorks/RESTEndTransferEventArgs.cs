/*
 * Event data holding a read-only integer Direction, filled internally alongside an internal
 * Charset.
 */
namespace nsoftware.IPWorks {
using System;
using System.Reflection.Emit;
using nsoftware.async.IPWorks;
using nsoftware.IPWorks;

public class RESTEndTransferEventArgs : EventArgs {
  internal string Charset;


  internal int _Direction;

  public int Direction {
    get { return _Direction; }
  }

}
}
