using System.ComponentModel;
using System.Threading;

using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
/// <summary>
/// Carries an error reported by the TFTP server; both values are filled in internally before
/// handlers run.
/// </summary>
public class TFTPClientErrorEventArgs : AsyncEventArgs {
  internal string Charset = null;
  internal int _ErrorCode;
  internal string _Description;

  public TFTPClientErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

	/**
  * Error code returned from the TFTP server.
  */
  public int ErrorCode {
    get { return _ErrorCode; }
  }
	/**
  * A description of the error encountered.
  */
  public string Description {
    get { return _Description; }
  }
}
} // end namespace
