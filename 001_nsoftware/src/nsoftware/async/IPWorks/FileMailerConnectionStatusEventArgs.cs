using System.Threading;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Connection status data, read-only to handlers and filled through the internal fields. Charset
  /// is not read in this class.
  /// </summary>
  public class FileMailerConnectionStatusEventArgs : AsyncEventArgs {
internal string Charset;
    internal string _ConnectionEvent;
    internal int _StatusCode;
    internal string _Description;

    public FileMailerConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

    /// <summary>
		///   A record of the events that have occurred on the connection, starting with the one that describes why the connection was closed.
		/// </summary>
    public string ConnectionEvent {
      get { return _ConnectionEvent; }
    }

    /// <summary>
		///   The return status code from the connection.
		/// </summary>
    public int StatusCode {
      get { return _StatusCode; }
    }

    /// <summary>
		///   The explanation for the return code.
		/// </summary>
    public string Description {
      get { return _Description; }
    }

  }

}
