using System;

namespace nsoftware.IPWorks {
  /// <summary>
  /// Data for a connection status change. Handlers can only read the event name, code and text.
  /// </summary>
  public class GRPCConnectionStatusEventArgs : EventArgs
  {
    
    internal string Charset;

    /// <summary>
    /// Event name as text, separate from the numeric code.
    /// </summary>
    internal string _ConnectionEvent;
    
    internal int _StatusCode;
    
    internal string _Description;
    
    /// <summary>
    /// A description of the last connection event.
    /// </summary>
    /// 
    public string ConnectionEvent {
      get {
        return _ConnectionEvent;
      }
    }

    /// <summary>
    /// The status code reported for the connection event.
    /// </summary>
    /// 
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }

    /// <summary>
    /// Text describing the connection event.
    /// </summary>
    /// 
    public string Description {
      get {
        return _Description;
      }
    }

  }
}
