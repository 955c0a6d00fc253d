/*
 * Describes one access-rights entry as a read-only Mailbox, User and Rights triple. Each is null
 * until this assembly sets the internal fields.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapMailboxACLEventArgs : EventArgs {

  internal String Charset = null;

    public string Mailbox {
      get { return _Mailbox; } 
    }
    internal string _Mailbox = null;

    public string User {
      get { return _User; } 
    }
    internal string _User = null;

    public string Rights {
      get { return _Rights; } 
    }
    internal string _Rights = null;

    public ImapMailboxACLEventArgs() { }
  }
}
