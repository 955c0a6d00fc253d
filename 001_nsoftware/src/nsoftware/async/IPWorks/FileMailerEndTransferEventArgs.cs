/*
 * Carries the Direction of a finished FileMailer transfer to async event handlers, along with the
 * cancellation token.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
  public class FileMailerEndTransferEventArgs : AsyncEventArgs {
internal string Charset;
    internal int _Direction;

    public FileMailerEndTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

    /// <summary>
		///   The direction of the file.
		/// </summary>
    public int Direction {
      // This is read-only, so handlers cannot change _Direction.
      get { return _Direction; }
    }

  }

}
