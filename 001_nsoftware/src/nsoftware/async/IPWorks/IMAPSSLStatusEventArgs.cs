/*
 * Event data carrying one SSL status message from the IMAP component, set internally and exposed
 * read-only.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPSSLStatusEventArgs : AsyncEventArgs {
  internal String Charset;

  internal String _Message;

  public IMAPSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public String Message {
    get {
      return(_Message);
    }
  }
}

} // namespace
