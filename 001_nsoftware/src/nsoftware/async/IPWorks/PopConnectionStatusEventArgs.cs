/*
 * Event data for a connection status change: a connection event name, a numeric status code and a
 * description, each read-only to handlers.
 */
using System;

namespace nsoftware.@async.IPWorks {
#region PopConnectionStatusEventArgs
public class PopConnectionStatusEventArgs : EventArgs {
  
  #region Properties
  internal string _ConnectionEvent = null;
  public string ConnectionEvent {
    get { return _ConnectionEvent; }
  }
  /// <summary>
  /// Stays 0 unless code in this assembly sets it.
  /// </summary>
  internal int _StatusCode = 0;
  public int StatusCode {
    get { return _StatusCode; }
  }
  internal string _Description = null;
  public string Description {
    get { return _Description; }
  }
  internal string Charset = null;
  #endregion

  #region Constructor
  public PopConnectionStatusEventArgs() {}
  #endregion

}
#endregion

}
