using System.Threading;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Carries a single status message. Charset is not read in this class.
  /// </summary>
  public class FileMailerSSLStatusEventArgs : AsyncEventArgs {
internal string Charset;
    internal string _Message;

    public FileMailerSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

    /// <summary>
		///   A message indicating the status of the connection.
		/// </summary>
    public string Message {
      get { return _Message; }
    }

  }

}
