/*
 * Carries the error code and description of a MIME error to event handlers, along with the
 * cancellation token passed to the base class.
 */
using System.Threading;
using System.ComponentModel;

namespace nsoftware.async.IPWorks {
  public class MIMEErrorEventArgs : AsyncEventArgs {
    /// <summary>
    /// Charset is stored here but is not read by this class.
    /// </summary>
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;

    public MIMEErrorEventArgs(CancellationToken cancellationToken)
      : base(cancellationToken) { }

    public int ErrorCode {
      get{
        return _ErrorCode;
      }
    }

    public string Description {
      get{
        return _Description;
      }
    }
  }
}
