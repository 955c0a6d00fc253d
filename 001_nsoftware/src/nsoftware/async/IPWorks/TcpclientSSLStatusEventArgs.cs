namespace nsoftware.@async.IPWorks {
    using System;

    /// <summary>The EventArgs class for Tcpclient.OnSSLStatus. </summary>
    public class TcpclientSSLStatusEventArgs : EventArgs {


  /// <summary>
  /// Charset is internal and unread in this class, so handlers never see it.
  /// </summary>
  internal string Charset = null;

    /// <summary>Details about the SSL handshake/negotiation or connection attempt.</summary>
    public string Message {
      get {
        return _Message;
      }
    }
    /// <summary>
    /// Null until the component sets it, so Message may be null in a handler.
    /// </summary>
    internal string _Message = null;

  /// <summary>
  /// Tcpclient.OnSSLStatus event constructor. 
  /// </summary>
  public TcpclientSSLStatusEventArgs() {
  }
 
 }
}
