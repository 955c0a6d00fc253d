using System;
using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>
///   The arguments for the Log event of DTLSClient.
/// </summary>
  public class DTLSClientLogEventArgs : AsyncEventArgs {
    #region Constructor
	  /// <summary>
	  /// Every property is get-only, so a handler cannot alter a log entry.
	  /// </summary>
	  public DTLSClientLogEventArgs(CancellationToken cancellationToken) : base (cancellationToken) {
    }
    #endregion
    
    #region Properties

    internal string Charset;
    

    /// <summary>
    /// LogLevel is an int and LogType is a string; this class puts no range or allowed set on
    /// either.
    /// </summary>
    internal int _LogLevel;
    /// <summary>
    ///   The level of detail that is logged.
    /// </summary>
    /// <remarks>
    /// This indicates the level of detail that is logged.
    /// </remarks>
    public int LogLevel {
      get { return this._LogLevel; }
    }

    internal string _Message;
    /// <summary>
    ///   Message of the log event.
    /// </summary>
    /// <remarks>
    /// This is the log message.
    /// </remarks>
    public string Message {
      get { return this._Message; }
    }

    internal string _LogType;
    /// <summary>
    ///   Type of the log event.
    /// </summary>
    /// <remarks>
    /// This is the log entry type.
    /// </remarks>
    public string LogType {
      get { return this._LogType; }
    }
    #endregion
  }
}
