/*
 * Carries a log entry's level, message text and type string, all read-only. Their backing fields
 * are internal, so only this assembly can fill them.
 */
namespace nsoftware.IPWorks {
  using System;
  using nsoftware.Async;
  public class CardDAVLogEventArgs : EventArgs {

    internal int _LogLevel;

    internal string _Message;

    internal string _LogType;

    public int LogLevel { get { return _LogLevel; } }

    public string Message { get { return _Message; } }

    public string LogType { get { return _LogType; } }

    internal string Charset;

    public CardDAVLogEventArgs() {  }
  }
}
