using System.Threading;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// Level, message and type are read-only to handlers. Charset is not read in this class.
  /// </summary>
  public class FileMailerLogEventArgs : AsyncEventArgs {
internal string Charset;
    internal int _LogLevel;
    internal string _Message;
    internal string _LogType;

    public FileMailerLogEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

    /// <summary>
		///   The level of detail that is logged.
		/// </summary>
    public int LogLevel {
      get { return _LogLevel; }
    }

    /// <summary>
		///   The log message.
		/// </summary>
    public string Message {
      get { return _Message; }
    }

    /// <summary>
		///   The type of log entry.
		/// </summary>
    public string LogType {
      get { return _LogType; }
    }

  }

}
