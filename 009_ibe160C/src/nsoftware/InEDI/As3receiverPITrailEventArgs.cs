/*
 * Event data pairing a trail message with its integer direction, both read-only for handlers.
 */
namespace nsoftware.InEDI {
  using System;

  public class As3receiverPITrailEventArgs : System.EventArgs {
    internal string Charset = null;

    public int Direction {get {return _Direction;}}
    internal int _Direction = 0;

    public string Message {get {return _Message;}}
    internal string _Message = null;

  }
}
