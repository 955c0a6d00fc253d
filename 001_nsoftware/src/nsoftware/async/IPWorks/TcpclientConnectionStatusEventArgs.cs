namespace nsoftware.@async.IPWorks {
    using System;

    /// <summary>The EventArgs class for Tcpclient.OnConnectionStatus. </summary>
    public class TcpclientConnectionStatusEventArgs : EventArgs {


  /// <summary>
  /// Charset is internal, with no public accessor in this class, so handlers cannot read it.
  /// </summary>
  internal string Charset = null;

    /// <summary>The connection event being reported.</summary>
    public string ConnectionEvent {
      get {
        return _ConnectionEvent;
      }
    }
    /// <summary>
    /// Null until the component assigns it; handlers should check for null before reading
    /// ConnectionEvent.
    /// </summary>
    internal string _ConnectionEvent = null;

    /// <summary>Status code indicating the status of the connection operation.</summary>
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }
    /// <summary>
    /// Defaults to 0 and is exposed read-only, so only the assembly can change it.
    /// </summary>
    internal int _StatusCode = 0;

    /// <summary>The description of the connection status</summary>
    public string Description {
      get {
        return _Description;
      }
    }
    /// <summary>
    /// Null unless the component supplies a description for this status report.
    /// </summary>
    internal string _Description = null;

  /// <summary>
  /// Tcpclient.OnConnectionStatus event constructor. 
  /// </summary>
  public TcpclientConnectionStatusEventArgs() {
  }
 
 }
}
