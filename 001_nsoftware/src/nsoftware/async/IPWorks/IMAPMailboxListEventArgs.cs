/*
 * Event data for one mailbox in an IMAP listing, with its name, separator and flags as strings;
 * the values are assigned internally and are read-only to handlers.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPMailboxListEventArgs : AsyncEventArgs {
  internal String Charset;

  internal String _Mailbox;
  internal String _Separator;
  internal String _Flags;

  public IMAPMailboxListEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public String Mailbox {
    get {
      return(_Mailbox);
    }
  }

  public String Separator {
    get {
      return(_Separator);
    }
  }

  public String Flags {
    get {
      return(_Flags);
    }
  }
}

} // namespace
