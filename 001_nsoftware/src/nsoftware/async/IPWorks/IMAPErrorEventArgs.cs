/*
 * Event data for an IMAP component error, pairing a numeric error code with its description; both
 * are set internally and handlers can only read them.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPErrorEventArgs : AsyncEventArgs {
  internal String Charset;

  internal Int32 _ErrorCode;
  internal String _Description;

  public IMAPErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public Int32 ErrorCode {
    get {
      return(_ErrorCode);
    }
  }

  public String Description {
    get {
      return(_Description);
    }
  }
}

} // namespace
