/*
 * Carries the integer log level, the message and the log type string of a REST Log event. Assembly
 * code fills all three internal fields, and handlers read them through read-only properties.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTLogEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal int _LogLevel;
    internal String _Message;
    internal String _LogType;

    public RESTLogEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public int LogLevel {
      get {
        return _LogLevel;
      }
    }

    public String Message {
      get {
        return _Message;
      }
    }

    public String LogType {
      get {
        return _LogType;
      }
    }
  }
}
