using System;
namespace nsoftware.GardeLia {
  /// <summary>
  /// Raised as the connection progresses, once for each connection event.
  /// </summary>
  public class SslclientConnectionStatusEventArgs : EventArgs {
    /// <summary>
    /// Used only by string-converting properties, and this class has none.
    /// </summary>
    internal string Charset = null;
    public SslclientConnectionStatusEventArgs() {}

    /// <summary>The connection event.</summary>
    public string ConnectionEvent { 
      get { return _ConnectionEvent; } 
    }
    /// <summary>
    /// Stays null until filled internally.
    /// </summary>
    internal string _ConnectionEvent = null;

    /// <summary>The status code of the connection event.</summary>
    public int StatusCode { 
      get { return _StatusCode; } 
    }
    internal int _StatusCode = 0;

    /// <summary>The human readable description of the event.</summary>
    public string Description { 
      get { return _Description; } 
    }
    internal string _Description = null;

  }
}
