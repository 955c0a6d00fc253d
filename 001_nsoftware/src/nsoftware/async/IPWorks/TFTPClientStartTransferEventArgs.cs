/*
 * Holds the integer transfer direction for a start-of-transfer event; the field is set internally
 * and exposed read-only through Direction.
 */
using System.Threading;

using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
public class TFTPClientStartTransferEventArgs : AsyncEventArgs {
  internal string Charset = null;
  internal int _Direction;

  public TFTPClientStartTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

  public int Direction {
    get { return _Direction; }
  }
}
} // end namespace
