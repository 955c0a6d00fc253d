using System;
namespace nsoftware.GardeLia {
  /// <summary>
  /// Raised with progress messages during the TLS handshake.
  /// </summary>
  public class SslclientSSLStatusEventArgs : EventArgs {
    /// <summary>
    /// Used only by string-converting properties, and this class has none.
    /// </summary>
    internal string Charset = null;
    public SslclientSSLStatusEventArgs() {}

    /// <summary>This message contains the progress status message from the SSL provider.</summary>
    public string Message { 
      get { return _Message; } 
    }
    internal string _Message = null;

  }
}
