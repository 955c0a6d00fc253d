/*
 * Event data for one access-control entry of an IMAP mailbox, giving the mailbox name, the user
 * and that user's rights string; all three are read-only to handlers.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPMailboxACLEventArgs : AsyncEventArgs {
  internal String Charset;

  internal String _Mailbox;
  internal String _User;
  internal String _Rights;

  public IMAPMailboxACLEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public String Mailbox {
    get {
      return(_Mailbox);
    }
  }

  public String User {
    get {
      return(_User);
    }
  }

  public String Rights {
    get {
      return(_Rights);
    }
  }
}

} // namespace
