/*
 * Reports how far a MIME operation has progressed, as a percentage, to event handlers, along with
 * the cancellation token given to the base class.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
  public class MIMEProgressEventArgs : AsyncEventArgs {
    internal string Charset;
    internal int _PercentDone;

    public MIMEProgressEventArgs(CancellationToken cancellationToken)
      : base(cancellationToken) { }

    public int PercentDone {
      get{
        return _PercentDone;
      }
    }
  }
}
