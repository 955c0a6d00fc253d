/*
 * Reports one listed mailbox with its Separator and Flags as read-only strings. Flags stays a
 * single string rather than a parsed set, and all three default to null.
 */
using System;

namespace nsoftware.@async.GardeLia {
  public class ImapMailboxListEventArgs : EventArgs {

  internal String Charset = null;

    public string Mailbox {
      get { return _Mailbox; } 
    }
    internal string _Mailbox = null;

    public string Separator {
      get { return _Separator; } 
    }
    internal string _Separator = null;

    public string Flags {
      get { return _Flags; } 
    }
    internal string _Flags = null;

    public ImapMailboxListEventArgs() { }
  }
}
