/*
 * Event data with a log type and a message, read-only to callers and set through internal fields
 * within the assembly.
 */
using System;
namespace nsoftware.InEDI {
  public class As4serverLogEventArgs : EventArgs {
    internal string Charset = null;

    internal string _LogType = null;
    public string LogType {
      get { return _LogType; }
    }

    internal string _LogMessage = null;
    public string LogMessage {
      get { return _LogMessage; }
    }

  }
}
