/*
 * Event data for an RCP disconnection, giving a status code and a description along with the
 * cancellation token held by the AsyncEventArgs base.
 */
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class RCPDisconnectedEventArgs : AsyncEventArgs {
    internal string Charset;

    public RCPDisconnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base (cancellationToken){}

    /// <summary>
    /// Internal fields are filled in before handlers see them; the public properties are read-only.
    /// </summary>
    internal int _StatusCode;

    public int StatusCode {
      get { return _StatusCode; }
    }

    internal string _Description;

    public string Description {
      get { return _Description; }
    }
  }
}
