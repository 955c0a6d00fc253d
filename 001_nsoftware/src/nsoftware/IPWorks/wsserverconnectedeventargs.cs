using System;

namespace nsoftware.IPWorks {

  /// <summary>
  ///  The argument class for Wsserver Disconnected events.
  /// </summary>

  public class WsserverDisconnectedEventArgs : EventArgs {

    /// <summary>
    ///  The unique identifier for the connection to the client.
    /// </summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }

    /// <summary>
    ///  This parameter is a WS-style status code designating the reason for the close.
    /// </summary>
    public int StatusCode {
      get {return _StatusCode;}
    }

    /// <summary>
    ///  This parameter is a textual description of the reason for the close.
    /// </summary>
    public string Description {
      get {return _Description;}
    }

    /// <summary>
    /// Charset is internal and no getter exposes it, so subscribers never see it; its use is
    /// outside these files.
    /// </summary>
    internal string Charset = null;
    /// <summary>
    /// The backing fields are internal so that code in this assembly can fill them after
    /// construction. Subscribers only read them, through getters that have no setters.
    /// </summary>
    internal string _ConnectionId = null;
    internal int _StatusCode = 0;
    internal string _Description = null;

    /// <summary>
    /// The parameterless constructor leaves the strings null and the code zero until the fields are
    /// set. A handler reading an unset field gets null or 0, not an empty string.
    /// </summary>
    public WsserverDisconnectedEventArgs() { }
  }

  /// <summary>
  ///  The argument class for Wsserver Error events.
  /// </summary>

  public class WsserverErrorEventArgs : EventArgs {

    /// <summary>
    ///  The connection that caused the error, or an empty string if not applicable.
    /// </summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }

    /// <summary>
    ///  The error code.
    /// </summary>
    public int ErrorCode {
      get {return _ErrorCode;}
    }

    /// <summary>
    ///  The textual description of the error.
    /// </summary>
    public string Description {
      get {return _Description;}
    }

    internal string Charset = null;
    /// <summary>
    /// Per the summary above, an error tied to no connection carries an empty string. A null value
    /// means the field was never assigned.
    /// </summary>
    internal string _ConnectionId = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;

    public WsserverErrorEventArgs() { }
  }

  /// <summary>
  ///  The argument class for Wsserver Log events.
  /// </summary>

  public class WsserverLogEventArgs : EventArgs {

    /// <summary>
    ///  The connection to which the log message applies, or the empty string if not applicable.
    /// </summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }

    /// <summary>
    ///  This indicates the logging level of the message.
    /// </summary>
    public int LogLevel {
      get {return _LogLevel;}
    }

    /// <summary>
    ///  The log message.
    /// </summary>
    public string Message {
      get {return _Message;}
    }

    /// <summary>
    ///  This will be printed in the log to describe the type of log message.
    /// </summary>
    public string LogType {
      get {return _LogType;}
    }

    internal string Charset = null;
    internal string _ConnectionId = null;
    /// <summary>
    /// LogLevel is a plain int with no range check here, so any value set internally passes through
    /// unchanged.
    /// </summary>
    internal int _LogLevel = 0;
    internal string _Message = null;
    internal string _LogType = null;

    public WsserverLogEventArgs() { }
  }

  /// <summary>
  ///  The argument class for Wsserver SSLStatus events.
  /// </summary>

  public class WsserverSSLStatusEventArgs : EventArgs {

    /// <summary>
    ///  The connection to which the status message applies.
    /// </summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }

    /// <summary>
    ///  The status message.
    /// </summary>
    public string Message {
      get {return _Message;}
    }

    internal string Charset = null;
    /// <summary>
    /// Unlike Error and Log, this summary allows no empty connection case; every status message is
    /// tied to one connection.
    /// </summary>
    internal string _ConnectionId = null;
    internal string _Message = null;

    public WsserverSSLStatusEventArgs() { }
  }

}
