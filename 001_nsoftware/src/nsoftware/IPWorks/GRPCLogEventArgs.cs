using System;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for a log entry. The level is numeric, while the log type is free text.
  /// </summary>
  public class GRPCLogEventArgs : EventArgs
  {
    
    internal string Charset;

    internal int _LogLevel;
    
    internal string _Message;
    
    internal string _LogType;
    
    /// <summary>
    /// An indication of the detail level of the message.
    /// </summary>
    /// 
    public int LogLevel {
      get {
        return _LogLevel;
      }
    }

    /// <summary>
    /// The log message.
    /// </summary>
    /// 
    public string Message {
      get {
        return _Message;
      }
    }

    /// <summary>
    /// The type of information being logged.
    /// </summary>
    /// 
    public string LogType {
      get {
        return _LogType;
      }
    }

  }
}
