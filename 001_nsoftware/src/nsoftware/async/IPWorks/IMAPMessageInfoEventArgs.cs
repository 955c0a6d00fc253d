/*
 * Event data summarizing one IMAP message through read-only properties backed by internal fields.
 * The date is kept as a string rather than parsed, so handlers get it exactly as it was stored in
 * the field.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPMessageInfoEventArgs : AsyncEventArgs {
  internal String Charset;

  internal String _MessageId;
  internal String _Subject;
  internal String _MessageDate;
  internal String _From;
  internal String _Flags;
  /// <summary>
  /// Size is 64-bit, so values beyond the Int32 range fit.
  /// </summary>
  internal Int64 _Size;

  public IMAPMessageInfoEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public String MessageId {
    get {
      return(_MessageId);
    }
  }

  public String Subject {
    get {
      return(_Subject);
    }
  }

  public String MessageDate {
    get {
      return(_MessageDate);
    }
  }

  public String From {
    get {
      return(_From);
    }
  }

  public String Flags {
    get {
      return(_Flags);
    }
  }

  public Int64 Size {
    get {
      return(_Size);
    }
  }
}

} // namespace
