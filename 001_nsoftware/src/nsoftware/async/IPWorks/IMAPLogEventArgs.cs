/*
 * Event data for one IMAP log entry: a numeric level, the message text and a log type string, all
 * set internally and exposed to handlers through read-only properties.
 */
using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {

public class IMAPLogEventArgs : AsyncEventArgs {
  internal String Charset;

  internal Int32 _LogLevel;
  internal String _Message;
  internal String _LogType;

  public IMAPLogEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken)
  {
  }

  public Int32 LogLevel {
    get {
      return(_LogLevel);
    }
  }

  public String Message {
    get {
      return(_Message);
    }
  }

  public String LogType {
    get {
      return(_LogType);
    }
  }
}

} // namespace
