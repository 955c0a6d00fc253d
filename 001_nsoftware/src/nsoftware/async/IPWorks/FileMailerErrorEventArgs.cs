using System.Threading;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Code and description are read-only to handlers. Charset is not read in this class.
  /// </summary>
  public class FileMailerErrorEventArgs : AsyncEventArgs {
internal string Charset;
    internal int _ErrorCode;
    internal string _Description;

    public FileMailerErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

    /// <summary>
		///   Returns the code of the error that occurred.
		/// </summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    /// <summary>
		///   A description of the error that occurred.
		/// </summary>
    public string Description {
      get { return _Description; }
    }

  }

}
