/*
 * Event data for IMAP transfer progress: direction, a byte count, a percentage and the transferred
 * text, all set internally and read-only to handlers.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPTransferEventArgs : AsyncEventArgs {
  internal String Charset;

  internal Int32 _Direction;
  /// <summary>
  /// Int64 lets byte counts exceed the Int32 limit on large transfers.
  /// </summary>
  internal Int64 _BytesTransferred;
  internal Int32 _PercentDone;
  internal String _Text;

  public IMAPTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public Int32 Direction {
    get {
      return(_Direction);
    }
  }

  public Int64 BytesTransferred {
    get {
      return(_BytesTransferred);
    }
  }

  public Int32 PercentDone {
    get {
      return(_PercentDone);
    }
  }

  public String Text {
    get {
      return(_Text);
    }
  }
}

} // namespace
