/*
 * Carries the integer direction of a REST EndTransfer event, which assembly code sets in
 * _Direction and handlers read through Direction.
 */
namespace nsoftware.async.IPWorks {
  public class RESTEndTransferEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal int _Direction;

    public RESTEndTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public int Direction {
      get {
        return _Direction;
      }
    }
  }
}
