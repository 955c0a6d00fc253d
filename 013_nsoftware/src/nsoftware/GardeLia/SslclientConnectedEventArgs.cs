using System;
namespace nsoftware.GardeLia {
  /// <summary>
  /// Raised when the connection is established. Fields are filled internally before handlers run.
  /// </summary>
  public class SslclientConnectedEventArgs : EventArgs {
    /// <summary>
    /// Used only by string-converting properties, and this class has none.
    /// </summary>
    internal string Charset = null;
    public SslclientConnectedEventArgs() {}

    /// <summary>The status code returned from the host.</summary>
    public int StatusCode { 
      get { return _StatusCode; } 
    }
    internal int _StatusCode = 0;

    /// <summary>The human readable description of the StatusCode.</summary>
    public string Description { 
      get { return _Description; } 
    }
    internal string _Description = null;

  }
}
