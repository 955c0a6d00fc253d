using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>
///   The arguments for the SSLStatus event of DTLSClient.
/// </summary>
  public class DTLSClientSSLStatusEventArgs : AsyncEventArgs {
    #region Constructor
	  /// <summary>
	  /// Message is get-only, so a handler can read the handshake text but not change it.
	  /// </summary>
	  public DTLSClientSSLStatusEventArgs(CancellationToken cancellationToken) : base (cancellationToken) {
    }
    #endregion
    
    #region Properties

    internal string Charset;
    

    internal string _Message;
    /// <summary>
    ///   Complete text of the SSL handshake status messages.
    /// </summary>
    /// <remarks>
    /// This property contains the complete text of SSL handshaking messages.
    /// </remarks>
    public string Message {
      get { return this._Message; }
    }
    #endregion
  }
}
