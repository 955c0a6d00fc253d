using System;

namespace nsoftware.@async.DraviNix {
  /* <summary>
  This is the certmgr log event.
  </summary>
  <remarks>
  This event returns the log message for the control. The <A HREF="dravinix_ctl_certmgr.htm#CertMgrLogEventArgs.LogLevel">LogLevel</A> and <A HREF="dravinix_ctl_certmgr.htm#CertMgrLogEventArgs.Message">Message</A> parameters contain the log level and the contents of the message, respectively.
  </remarks>
  */
  public class CertMgrLogEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// Values stay at their defaults until the component fills them in before raising the event.
    /// </summary>
    internal int _LogLevel = 0;  public int LogLevel { get { return _LogLevel; } }
    internal string _Message = null;  public string Message { get { return _Message; } }
    internal string _LogType = null;  public string LogType { get { return _LogType; } }
    public CertMgrLogEventArgs() : base() { }
  }

}
