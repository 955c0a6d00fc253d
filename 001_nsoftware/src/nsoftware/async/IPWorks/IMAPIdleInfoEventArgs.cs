/*
 * Event data carrying a message received while the IMAP component is idle. Cancel is the one
 * writable member, so a handler can pass a value back through the same object.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPIdleInfoEventArgs : AsyncEventArgs {
  internal String Charset;

  internal String _Message;
  internal Boolean _Cancel;

  public IMAPIdleInfoEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public String Message {
    get {
      return(_Message);
    }
  }

  public Boolean Cancel {
    get {
      return(_Cancel);
    }
    set {
      _Cancel = value;
    }
  }
}

} // namespace
