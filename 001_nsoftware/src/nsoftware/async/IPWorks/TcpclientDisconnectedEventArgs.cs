namespace nsoftware.@async.IPWorks {
    using System;

    /// <summary>The EventArgs class for Tcpclient.OnDisconnected. </summary>
    public class TcpclientDisconnectedEventArgs : EventArgs {


  /// <summary>
  /// Charset is internal and unread here, so it has no effect on what handlers see.
  /// </summary>
  internal string Charset = null;

    /// <summary>Status code indicating the reason for the disconnection.</summary>
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }
    /// <summary>
    /// Stays 0 until the component sets it; StatusCode gives handlers read-only access.
    /// </summary>
    internal int _StatusCode = 0;

    /// <summary>The description of the disconnection.</summary>
    public string Description {
      get {
        return _Description;
      }
    }
    /// <summary>
    /// Null until the component fills it, so Description may be null in a handler.
    /// </summary>
    internal string _Description = null;

  /// <summary>
  /// Tcpclient.OnDisconnected event constructor. 
  /// </summary>
  public TcpclientDisconnectedEventArgs() {
  }
 
 }
}
