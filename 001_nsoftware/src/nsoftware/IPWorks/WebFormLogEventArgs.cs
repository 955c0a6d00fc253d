using System;
using nsoftware.IPWorks;

namespace nsoftware.IPWorks {
// <summary>
///   The event arguments for the <see cref="WebFormLog"/> event of <see cref="WebForm"/>.
// </summary>
// <remarks>
///   The event arguments for the <see cref="WebFormLog"/> event of <see cref="WebForm"/>.
// </remarks>
public class WebFormLogEventArgs : System.EventArgs {
internal string Charset;

  // <summary>
  ///   The verbosity level of the message.
  // </summary>
  // <remarks>
  ///   This indicates the log level, as specified by LogLevel.
  /// </remarks>
  public int LogLevel {
    get { return _LogLevel; }
  }
  /// <summary>
  /// An int, not an enum. Its meaning follows the LogLevel setting.
  /// </summary>
  internal int _LogLevel;

  // <summary>
  ///   The log message.
  // </summary>
  // <remarks>
  ///   This parameter is the log message event, which will contain varying details depending on the LogLevel setting.
  /// </remarks>
  public string Message {
    get { return _Message; }
  }
  /// <summary>
  /// How much detail appears here depends on the LogLevel setting.
  /// </summary>
  internal string _Message;

  // <summary>
  ///   The type of log entry.
  // </summary>
  // <remarks>
  ///   This parameter is the type of log event. This will be one of the following:
  ///   "send" - Data was sent to the server.
  ///   "recv" - Data was received from the server.
  ///   "info" - Detailed information about various events.
  /// </remarks>
  public string LogType {
    get { return _LogType; }
  }
  /// <summary>
  /// Expected to be "send", "recv" or "info". Compare it as a string.
  /// </summary>
  internal string _LogType;

  /// <summary>
  /// Fields keep their defaults until the component fills them.
  /// </summary>
  public WebFormLogEventArgs() { }
} // WebFormLogEventArgs
} // nsoftware.IPWorks
