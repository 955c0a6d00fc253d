/*
 * Carries a connection status report from the IMAP component to event handlers as an event string,
 * a numeric code and a description, all set internally and read-only.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPConnectionStatusEventArgs : AsyncEventArgs {
  internal String Charset;

  internal String _ConnectionEvent;
  internal Int32 _StatusCode;
  internal String _Description;

  public IMAPConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public String ConnectionEvent {
    get {
      return(_ConnectionEvent);
    }
  }

  public Int32 StatusCode {
    get {
      return(_StatusCode);
    }
  }

  public String Description {
    get {
      return(_Description);
    }
  }
}

} // namespace
