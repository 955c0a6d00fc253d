/*
 * Event data for an RCP error, giving an error code and a description along with the cancellation
 * token held by the AsyncEventArgs base.
 */
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class RCPErrorEventArgs : AsyncEventArgs {
    internal string Charset;

    public RCPErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base (cancellationToken){}

    /// <summary>
    /// Set only from inside the assembly, so handlers cannot change the reported code.
    /// </summary>
    internal int _ErrorCode;

    public int ErrorCode {
      get { return _ErrorCode; }
    }

    internal string _Description;

    public string Description {
      get { return _Description; }
    }
  }
}
