/*
 * Carries the integer direction of a REST StartTransfer event, which assembly code sets in
 * _Direction and handlers read through the Direction property.
 */
namespace nsoftware.async.IPWorks {
  public class RESTStartTransferEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal int _Direction;

    public RESTStartTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public int Direction {
      get {
        return _Direction;
      }
    }
  }
}
