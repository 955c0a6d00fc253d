using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for Log.</summary>
  public class HttpLogEventArgs : EventArgs {
    /// <summary>The verbosity level of the message.</summary>
    public int LogLevel { 
      // Defaults to 0 when the component never sets a level.
      get { return _LogLevel; }
    }

    /// <summary>The log message.</summary>
    public string Message { 
      get { return _Message; }
    }

    /// <summary>The type of log entry.</summary>
    public string LogType { 
      get { return _LogType; }
    }

    internal string Charset = null;
    internal int _LogLevel = 0;
    /// <summary>
    /// The message and the type each start as null, so handlers must allow for null.
    /// </summary>
    internal string _Message = null;
    internal string _LogType = null;
  }

}
