/*
 * Event data for one PITrail entry from the IMAP component: an integer direction and the message
 * text, both set internally and read-only to handlers.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPPITrailEventArgs : AsyncEventArgs {
  internal String Charset;

  internal Int32 _Direction;
  internal String _Message;

  public IMAPPITrailEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public Int32 Direction {
    get {
      return(_Direction);
    }
  }

  public String Message {
    get {
      return(_Message);
    }
  }
}

} // namespace
