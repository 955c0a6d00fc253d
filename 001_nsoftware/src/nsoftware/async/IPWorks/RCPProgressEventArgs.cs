/*
 * Event data giving how far an RCP operation has got as a percentage, with the cancellation token
 * held by the AsyncEventArgs base.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class RCPProgressEventArgs : AsyncEventArgs {
    internal string Charset;

    public RCPProgressEventArgs(System.Threading.CancellationToken cancellationToken) : base (cancellationToken){}

    internal int _PercentDone;

    public int PercentDone {
      get { return _PercentDone; }
    }
  }
}
