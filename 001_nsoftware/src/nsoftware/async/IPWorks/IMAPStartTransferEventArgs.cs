/*
 * Event data carrying only the direction of an IMAP transfer that is starting, set internally and
 * readable by handlers.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPStartTransferEventArgs : AsyncEventArgs {
  internal String Charset;

  internal Int32 _Direction;

  public IMAPStartTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public Int32 Direction {
    get {
      return(_Direction);
    }
  }
}

} // namespace
