/*
 * Event data for an RCP connection state change: which connection event occurred, a status code
 * and a description, plus the cancellation token held by the AsyncEventArgs base.
 */
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public class RCPConnectionStatusEventArgs : AsyncEventArgs {
    internal string Charset;

    public RCPConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base (cancellationToken){}

    /// <summary>
    /// Set only from inside the assembly; handlers read it through the read-only property.
    /// </summary>
    internal string _ConnectionEvent;

    public string ConnectionEvent {
      get { return _ConnectionEvent; }
    }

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
