using System.ComponentModel;
using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>
///   The arguments for the Disconnected event of DTLSClient.
/// </summary>
  public class DTLSClientDisconnectedEventArgs : AsyncEventArgs {
    #region Constructor
	  /// <summary>
	  /// Handlers can only read these values; the backing fields are internal and no property has a
	  /// setter.
	  /// </summary>
	  public DTLSClientDisconnectedEventArgs(CancellationToken cancellationToken) : base (cancellationToken) {
    }
    #endregion
    
    #region Properties

    internal string Charset;
    

    /// <summary>
    /// Address and Port name the remote host of the closed connection.
    /// </summary>
    internal string _Address;
    /// <summary>
    ///   The IP Address of the remote host.
    /// </summary>
    /// <remarks>
    /// This contains the IP address of the remote host.
    /// </remarks>
    public string Address {
      get { return this._Address; }
    }

    internal int _Port;
    /// <summary>
    ///   The port on the remote host.
    /// </summary>
    /// <remarks>
    /// This contains the port on the remote host.
    /// </remarks>
    public int Port {
      get { return this._Port; }
    }

    /// <summary>
    /// StatusCode describes the disconnection, and Description gives its text, so read them as a
    /// pair.
    /// </summary>
    internal int _StatusCode;
    /// <summary>
    ///   The status code describing the disconnection.
    /// </summary>
    /// <remarks>
    /// This contains the status code describing the disconnection.
    /// </remarks>
    public int StatusCode {
      get { return this._StatusCode; }
    }

    internal string _Description;
    /// <summary>
    ///   A text description describing the disconnection.
    /// </summary>
    /// <remarks>
    /// This contains the text description of the disconnection.
    /// </remarks>
    public string Description {
      get { return this._Description; }
    }
    #endregion
  }
}
