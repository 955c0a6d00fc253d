namespace nsoftware.@async.IPWorks {
    using System;

    /// <summary>The EventArgs class for Tcpclient.OnConnected. </summary>
    public class TcpclientConnectedEventArgs : EventArgs {


  /// <summary>
  /// Charset is internal and never read within this class, so it does not reach handlers through
  /// any public member.
  /// </summary>
  internal string Charset = null;

    /// <summary>The result code of the connection attempt.</summary>
    public int StatusCode {
      get {
        return _StatusCode;
      }
    }
    /// <summary>
    /// Stays 0 until the component assigns it; handlers only read it through StatusCode.
    /// </summary>
    internal int _StatusCode = 0;

    /// <summary>A description of the result of the connection attempt.</summary>
    public string Description {
      get {
        return _Description;
      }
    }
    /// <summary>
    /// Null until the component fills it, so handlers should allow for a null Description.
    /// </summary>
    internal string _Description = null;

  /// <summary>
  /// Tcpclient.OnConnected event constructor. 
  /// </summary>
  public TcpclientConnectedEventArgs() {
  }
 
 }
}
